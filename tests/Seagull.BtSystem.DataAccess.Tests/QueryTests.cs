using System;
using System.Data;
using System.Data.SqlClient;
using Seagull.BtSystem.DataAccess;
using Seagull.BtSystem.DataAccess.SqlClient;
using Xunit;

namespace Seagull.BtSystem.DataAccess.Tests
{
    /// <summary>
    /// DbProviderProperties is one instance for the whole process, so each test points it back at
    /// this class's database. Another fixture may have repointed it in the meantime.
    /// </summary>
    public class QueryTests : IClassFixture<SystemDatabase>
    {
        public QueryTests(SystemDatabase db)
        {
            DbProviderProperties.Instance.ConnectionString = db.ConnectionString;
        }

        [Fact]
        public void FillTablesReadsEachNamedTable()
        {
            DataSet data = new DataSet();
            data.Tables.Add("JobStates");
            // Names may be plain or schema-qualified in brackets. Each table is filled from the
            // table it is named after, in the order added.
            data.Tables.Add("[dbo].[SpaceCategories]");
            new GenericDbQuery().FillTables(data);
            // The expected row counts are the rows the schema script seeds.
            Assert.Equal(4, data.Tables[0].Rows.Count);
            Assert.Equal(20, data.Tables[1].Rows.Count);
        }

        [Fact]
        public void BadTableNamesAreRefusedOrReported()
        {
            DataSet data = new DataSet();
            // A name carrying a second statement must be refused with ArgumentException rather
            // than placed into the command text.
            data.Tables.Add("JobStates; DROP TABLE JobStates");
            Assert.Throws<ArgumentException>(() => new GenericDbQuery().FillTables(data));

            data = new DataSet();
            data.Tables.Add("NoSuchTable");
            // A missing table surfaces as EntityException holding the exact command text and the
            // server's SqlException. It is not classed as a duplicate record.
            EntityException ex = Assert.Throws<EntityException>(() => new GenericDbQuery().FillTables(data));
            Assert.Equal("SELECT * FROM NoSuchTable", ex.Command);
            Assert.Equal(208, ((SqlException)ex.InnerException).Number);
            Assert.False(EntityException.IsDuplicateRecord(ex));
        }

        [Fact]
        public void SqlIsGeneratedFromTheFieldFlags()
        {
            SqlAssistantSql sql = new SqlAssistantSql();
            JobStatesEntity state = new JobStatesEntity();
            state.Code = "CREA";
            // Selected fields form the WHERE clause, and only Code was set. All lists every
            // column, and NoLock adds the table hint.
            Assert.Equal("SELECT [JobStateID], [Code], [Description], [ResourceName] FROM [dbo].[JobStates] WITH (NOLOCK) WHERE [Code] = @Code",
                         sql.EmitSelect(state, ESqlSelect.All, ETableLockType.NoLock, DbFlags.None, DbFlags.Selected));
            Assert.Equal("SELECT MIN([JobStateID]) FROM [dbo].[JobStates] WHERE [Code] = @Code",
                         sql.EmitSelect(state, ESqlSelect.Min, ETableLockType.None, DbFlags.Key, DbFlags.Selected));
            // The unselected key column is left out. Asking for the identity appends the
            // SCOPE_IDENTITY select.
            Assert.Equal("INSERT INTO [dbo].[JobStates] ([Code]) VALUES (@Code); SELECT CAST(SCOPE_IDENTITY() AS int)",
                         sql.EmitInsert(state, true));
            // An unset key is emitted as IS NULL, not as a parameter.
            Assert.Equal("DELETE FROM [dbo].[JobStates] WHERE [JobStateID] IS NULL", sql.EmitDelete(state, DbFlags.Key));

            state.JobStateID = 3;
            state.Description = null;
            // Assigning null still marks Description as selected, so it appears in SET. The key
            // goes to WHERE.
            Assert.Equal("UPDATE [dbo].[JobStates] SET [Code] = @Code, [Description] = @Description WHERE [JobStateID] = @JobStateID",
                         sql.EmitUpdate(state, DbFlags.Key));
            state.ToggleAllSelected(true);
            Assert.Equal("INSERT INTO [dbo].[JobStates] ([JobStateID], [Code], [Description], [ResourceName]) VALUES (@JobStateID, @Code, @Description, @ResourceName)",
                         sql.EmitInsert(state, false));
            // Single quotes are doubled and the literal gets the N prefix.
            Assert.Equal("N'it''s'", sql.MakeVarcharConstant("it's"));
        }
    }
}
