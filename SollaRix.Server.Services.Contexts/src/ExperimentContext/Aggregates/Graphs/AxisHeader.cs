/*
 * Describes one series axis as a field id, name and unit.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs;

public class AxisHeader
{
    public Guid FieldId { get; set; }

    public string Name { get; set; }

    public string Unit { get; set; }
}
