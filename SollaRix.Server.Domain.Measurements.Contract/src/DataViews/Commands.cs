/*
 * Carries a batch of chart slot style edits, each naming its data view and slot and holding
 * optional style values.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

public sealed class SlotStyleChangeDto
{
    public Guid DataViewId { get; init; }

    public Guid SlotId { get; init; }

    public ChartSeriesColorDto? Color { get; init; }

    public ChartSeriesLineTypeDto? LineType { get; init; }

    public ChartSeriesMarkerTypeDto? MarkerType { get; init; }

    public bool? AutoMarker { get; init; }
}

[EntityInformation(Name = "DataView")]
public sealed class UpdateDataViewSlotStylesCommand : BaseCommand
{
    /// <summary>
    /// Because each entry carries its own DataViewId, one command can hold changes for slots in
    /// different data views.
    /// </summary>
    public required SlotStyleChangeDto[] Changes { get; init; } = Array.Empty<SlotStyleChangeDto>();
}
