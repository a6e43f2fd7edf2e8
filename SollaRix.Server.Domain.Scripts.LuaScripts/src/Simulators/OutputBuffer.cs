/*
 * Collects rows of string values as dictionaries keyed by ColumnKeys, numbered from 0 in insertion
 * order. It also holds time-tracking state (IndexOfT, LastT, LastDiffT) that TimestampHelper reads
 * and updates.
 */
using NorraVio.Device.Messages.Scripts;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;

public class OutputBuffer
{
    public ExportFieldTypeDto[] FieldTypes { get; set; } = [];
    public List<string> ColumnKeys { get; init; } = [];
    public int? IndexOfT { get; set; }
    public double? LastT { get; set; }
    public decimal LastDiffT { get; set; }

    public Dictionary<int, Dictionary<string, string>> Lines { get; } = new();
    private int _lineNumber;

    /// <summary>
    /// Throws on a count mismatch and returns the number given to the row; duplicate column keys
    /// make ToDictionary throw.
    /// </summary>
    public int AddLine(string[] values)
    {
        if (values.Length != ColumnKeys.Count)
        {
            throw new InvalidOperationException(
                    $"Expected {ColumnKeys.Count} values but got {values.Length}");
        }

        var item = ColumnKeys
            .Select((key, index) => new {key, value = values[index]})
            .ToDictionary(x => x.key, x => x.value);
        
        Lines[_lineNumber++] = item;
        return _lineNumber - 1;   
    }
    
    /// <summary>
    /// Builds the same dictionary but stores nothing, returning the number the next AddLine would
    /// assign.
    /// </summary>
    public (int line, Dictionary<string, string> values) ParseDisplayOnly(
            string[] values)
    {
        if (values.Length != ColumnKeys.Count)
        {
            throw new InvalidOperationException(
                    $"Expected {ColumnKeys.Count} values but got {values.Length}");
        }

        var item = ColumnKeys
            .Select((key, index) => new {key, value = values[index]})
            .ToDictionary(x => x.key, x => x.value);
        
        return (_lineNumber, item);   
    }
}
