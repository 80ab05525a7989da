namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// Kinds of errors reported through ErrorHandler and ErrorReportBuilder.
    /// </summary>
    public enum ErrorTypes
    {
        Critical,
        DbAccess,
        FileAccess,
        Database,
        DeleteItems,
        BackupError
    }
}
