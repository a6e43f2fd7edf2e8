/*
 * Record of electrode part data whose properties are set only at initialization; ComponentImageId
 * is a nullable Guid and may stay unset.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.Components.Electrodes.Models;

public record Electrode : BaseEntity
{
    public string PartNumber { get; init; }
    public string Name { get; init; }
    public string Description { get; init; }
    public Guid? ComponentImageId { get; init; }
}
