/*
 * Holds one schema update: its version number, its SQL text and an ApplyForward flag.
 */
using System;

namespace Seagull.BtSystem.DataAccess {
	public class DbUpdateSql {
		#region Auto Properties

		public int Version { get; set; }
		public string Sql { get; set; }
		public bool ApplyForward { get; set; }

		#endregion

		public DbUpdateSql(int version, string sql, bool applyForward) {
			Version = version;
			Sql = sql;
			ApplyForward = applyForward;
		}

		public DbUpdateSql() { }
	}

}
