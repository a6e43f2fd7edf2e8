/*
 * Holds one measurement: rows as string-keyed dictionaries of string values, an optional output
 * header and field types, and a completion flag.
 */
using NorraVio.Board.Messages;

namespace NorraVio.Scripts.Work;

public class Measurement
{
    public IList<Dictionary<string, string>> Values { get; set; } = [];
    public OutputHeaderMessage? OutputHeader { get; set; }
    public IList<HeaderFieldType>? FieldTypes { get; set; }
    public bool Complete { get; set; }
}
