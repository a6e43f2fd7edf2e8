/*
 * Holds an axis's name, unit and field id; the axis counts as set by FieldId alone, and Reset
 * clears all three.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;

public class AxisEntity
{
    public string Name { get; set; }
    public string Unit { get; set; }
    public Guid FieldId { get; set; }
    public bool IsXAxisSet => FieldId != Guid.Empty;

    public void Reset()
    {
        Name = String.Empty;
        Unit = String.Empty;
        FieldId = Guid.Empty;
    }
}
