/*
 * Tracks the progress of one export file for a script run: the target field types are derived from
 * the header, the position of a field named "t" is found, and the last line number and t values
 * start unset and are updated as output is written.
 */
using NorraVio.Board.Messages;
using NorraVio.Persistance.Models;
using NorraVio.Scripts.Messages;

namespace NorraVio.Scripts.State;

public class ExportState(string fileName, ScriptExecutionOutput header)
{
    public string FileName { get; init; } = fileName;
    public IList<HeaderFieldType> TargetFieldTypes { get; } = ExportProcessor.ToTargetFieldTypes(header);
    public ScriptExecutionOutput Header { get; } = header;
    /// <summary>
    /// Index of the first header field type named "t", or null when there is none.
    /// </summary>
    public int? IndexOfT { get; } = header.FieldTypes.FirstOrDefault(i => i.Name == "t") is { } item ? header.FieldTypes.IndexOf(item) : null;

    /// <summary>
    /// Starts at -1, before any line number is recorded.
    /// </summary>
    public long LastLineNumber { get; set; } = -1;
    public decimal? LastDiffT { get; set; }
    public double? LastT { get; set; }
}
