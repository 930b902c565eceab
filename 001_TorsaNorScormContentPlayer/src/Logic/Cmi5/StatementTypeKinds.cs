namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    /// <summary>
    /// Marks a cmi5 statement type that the AU sends (initialized, completed, passed, failed,
    /// terminated); the LRS validates these.
    /// </summary>
    public interface IStatementTypeAu : IStatementType
    {
    }

    /// <summary>
    /// Marks a cmi5 statement type that the LMS makes (launched, satisfied, waived, abandoned,
    /// allowed).
    /// </summary>
    public interface IStatementTypeLms : IStatementType
    {
    }
}
