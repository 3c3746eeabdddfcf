// SQL Server stand-in: the provider factory a program's .config registers under the invariant
// name System.Data.SqlClient:
//   <system.data><DbProviderFactories>
//     <remove invariant="System.Data.SqlClient" />
//     <add name="SQL Server stand-in" invariant="System.Data.SqlClient" description="SQL Server stand-in over SQLite"
//          type="SqlServerStandIn.StandInFactory, SqlServerStandIn" />
//   </DbProviderFactories></system.data>
// Its parameters are real System.Data.SqlClient.SqlParameter objects, so code that casts to
// SqlParameter keeps working.
using System.Data.Common;
using System.Data.SqlClient;

namespace SqlServerStandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        private StandInFactory()
        {
            StandInFunctions.Register();
        }

        public override DbConnection CreateConnection() { return new StandInConnection(); }

        public override DbCommand CreateCommand() { return new StandInCommand(); }

        public override DbParameter CreateParameter() { return new SqlParameter(); }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new DbConnectionStringBuilder(); }

        public override DbDataAdapter CreateDataAdapter() { return new StandInDataAdapter(); }
    }

    public sealed class StandInDataAdapter : DbDataAdapter
    {
    }
}
