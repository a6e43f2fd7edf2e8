/*
 * Init-only record with value equality, holding a cell group id, two composer ids and an optional
 * name.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddComposerToExperiments;

public record AddComposerToExperimentEntity
{
    public Guid CellGroupId { get; init; }

    public Guid ComposerId { get; init; }

    public string? Name { get; init; }

    public Guid NewComposerId { get; init; }
}
