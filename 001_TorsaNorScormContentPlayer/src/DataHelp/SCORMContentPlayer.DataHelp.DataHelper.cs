/*
 * Lists the database engines that a data helper can report as its underlying engine.
 */
namespace TorsaNor.ScormContentPlayer.DataHelp {
    public enum Dbms {
        Unknown,
        SqlServer,
        MySql,
        Oracle,
        PostgreSql
    }
}
