using NorraVio.Core.Message;

namespace NorraVio.Persistance.Models;

/// <summary>
/// One stored output line of a script file. UniqueIndex orders the lines of a file by line number;
/// OutputPositiveHashForIndex points at the file's header.
/// </summary>
public sealed record ScriptExecutionOutputLine
{
    public long Id { get; set; }
    public long UniqueIndex { get; set; }
    public int OutputPositiveHashForIndex { get; set; }
    public ScriptExecutionId ScriptExecutionId { get; init; }
    public string FileName { get; init; } = string.Empty;
    public long LineNumber { get; init; }
    public Dictionary<string, string> Values { get; init; } = new();
}
