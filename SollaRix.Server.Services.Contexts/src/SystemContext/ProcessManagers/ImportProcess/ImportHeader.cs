namespace SollaRix.Server.Services.Contexts.SystemContext.ProcessManagers.ImportProcess;

public class ImportHeader
{
    public string CommandHeader { get; set; }

    /// <summary>
    ///     returns if the command header is used by windows or linux
    /// </summary>
    public ImportOsEnum ImportOs { get; set; }

    /// <summary>
    ///     skip the import the udb not on Qs
    /// </summary>
    public bool ImportOnlyOnQsEnabled { get; set; }

    /// <summary>
    /// Pause after running the command header, in milliseconds.
    /// </summary>
    public int WaitMillisecondsAfterExecute { get; set; }
}
