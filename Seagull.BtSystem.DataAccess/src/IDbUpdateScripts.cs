using System.Collections.Generic;

namespace Seagull.BtSystem.DataAccess {
	public interface IDbUpdateScripts {
		// An List of all of the schema versions  in the script set.
		List<int> SchemaVersions { get; }

		// min schema version in the script set.
		int MinSchemaVersion { get; }

		///<summary>
		/// Name of the Update Table
		/// </summary>
		string UpdateTableName { get; }

		///<summary>
		/// Script for creating the Update Table in a new database
		/// </summary>
		string UpdateTableCreationScript { get; }

		///<summary>
		/// Script for reading the Update Table
		/// </summary>
		string UpdateTableReadScript { get; }

		///<summary>
		/// Script for inserting into the Update Table
		/// </summary>
		string UpdateTableInsertScript { get; }

		/// <summary>
		/// Returns false when the set has no scripts for this version, and the out list is then not
		/// to be used.
		/// </summary>
		bool TryGetUpdates(int version, out List<DbUpdateSql> updates);
	}
}
