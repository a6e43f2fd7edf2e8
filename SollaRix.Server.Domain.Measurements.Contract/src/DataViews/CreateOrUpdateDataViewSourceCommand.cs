/*
 * A command that carries a data view's type, name, description and slots, plus an optional chart
 * template id.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;
[EntityInformation(Name="DataView")]
public class CreateOrUpdateDataViewSourceCommand: BaseCommand
{
    /// <summary>
    /// The property is required but nullable, so callers must assign it explicitly, even when the
    /// value is null.
    /// </summary>
    public required Guid? Id { get; set; }
    public required DataViewTypeDto Type { get; set; }
    public required string Name { get; set; }
    public required string Description { get; set; }
    /// <summary>
    /// This defaults to an empty array, so Slots is not null when a caller leaves it unset.
    /// </summary>
    public DataViewSlotDto[] Slots { get; set; } = Array.Empty<DataViewSlotDto>();
    public Guid? ChartTemplateIdForNewDataViewId { get; set; }
}
