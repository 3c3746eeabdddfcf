/*
 * Defines the column contract that entities enumerate and one concrete column type. The contract
 * covers name, key and selected state, null and string traits, flag tests and value setting. DbBit
 * holds a bool.
 */
namespace Seagull.BtSystem.DataAccess {
	public interface IDbField {

		string ColumnName {
			get;
		}

		bool Key {
			get;
			set;
		}

		bool Selected {
			get;
			set;
		}

		bool IsUnicode {
			get;
		}

		bool IsString {
			get;
		}

		bool IsNull {
			get;
		}

		bool Test(int f);

		void Toggle(int f, bool bOnOff);

		void SetValue(object newValue);

		string ToString();
	}

	/// <summary>
	/// Each overload forwards unchanged to the matching DbField&lt;bool&gt; constructor.
	/// </summary>
	internal class DbBit : DbField<bool> {
		public DbBit(string colName, bool val, int f)
			: base(colName, val, f) {
		}

		public DbBit(string colName, bool val)
			: base(colName, val) {
		}

		public DbBit(string colName, int f)
			: base(colName, f) {
		}

		public DbBit(string colName)
			: base(colName) {
		}

		public DbBit(bool val, int f)
			: base(val, f) {
		}

		public DbBit(bool val)
			: base(val) {
		}

		public DbBit(int f)
			: base(f) {
		}

		/// <summary>
		/// Replaces bool's True/False text with the digits 1 and 0.
		/// </summary>
		public override string ToString() {
			if (Val)
				return "1";
			return "0";
		}
	}

}
