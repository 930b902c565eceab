/*
 * Maps a configured database name to a Dbms value, trimming whitespace and ignoring case, so "
 * MySQL " gives Dbms.MySql; any name it does not list gives Dbms.Unknown.
 */
namespace TorsaNor.ScormContentPlayer.DataHelp
{
    public static class DbmsMapper
    {
        public static Dbms GetDbms(string name)
        {
            switch (name.Trim().ToLowerInvariant())
            {
                case "sqlserver":
                    return Dbms.SqlServer;
                case "mysql":
                    return Dbms.MySql;
                case "oracle":
                    return Dbms.Oracle;
                case "postgres":
                case "postgresql":
                    return Dbms.PostgreSql;
                default:
                    return Dbms.Unknown;
            }
        }
    }
}
