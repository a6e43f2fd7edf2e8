namespace SollaRix.Server.Domain.Experiments.Definition.Models;

/// <summary>
/// A group of test cells of an experiment; the scripts of the group (experiment script targets)
/// run on each of its cells.
/// </summary>
public record CellGroup
{
    public Guid Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public TestCellReference[] Cells { get; set; } = [];
}
