using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

/// <summary>
/// Data Transfer Object representing an Upper Plunger component in the test cell assembly.
/// </summary>
public record UpperPlungerDto : IServerDto
{
    /// <summary>
    /// Unique identifier for the upper plunger component.
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>
    /// Display name of the upper plunger.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// Manufacturing part number or catalog number.
    /// </summary>
    public string? PartNumber { get; init; }

    /// <summary>
    /// Additional descriptive information about the component.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// Reference to the component's image.
    /// </summary>
    public Guid? ComponentImageId { get; init; }

    /// <summary>
    /// Indicates whether this component is pre-assembled.
    /// </summary>
    public bool IsPreAssembled { get; init; }

    /// <summary>
    /// Reference to the material this component is constructed from.
    /// </summary>
    public MaterialReferenceDto? Material { get; init; }
}
