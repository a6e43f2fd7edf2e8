using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGroupNames;

/// <summary>
/// Name and ResponseId are init-only. Name holds null until an initializer sets it.
/// </summary>
public record CellGroupName : IResponse
{
    /// <summary>
    /// Name of a value, that should be added to an acquisition, this name is edited by a user in the acquisition menu.
    /// </summary>
    public string Name { get; init; } = null!;
    
    /// <summary>
    /// Id of a value, that should be added to an acquisition, this id is used for getting response for a given related command.
    /// </summary>
    public Guid ResponseId { get; init; }
    
    /// <summary>
    /// Settable after construction, so a response can be marked afterwards.
    /// </summary>
    public bool IsSuccessful { get; set; }
}
