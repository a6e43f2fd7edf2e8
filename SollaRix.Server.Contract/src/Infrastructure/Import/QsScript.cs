/*
 * Holds one named script with variant and cell type numbers, plus a header object.
 */
namespace SollaRix.Server.Contract.Infrastructure.Import;

public class QsScript
{
    public string Script { get; set; }
    public string Name { get; set; }
    public int Variant { get; set; }
    public int CellType { get; set; }
    public QsScriptHeader ScriptHeader { get; set; }
}
