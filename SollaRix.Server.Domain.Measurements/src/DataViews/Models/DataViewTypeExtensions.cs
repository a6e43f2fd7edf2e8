using SollaRix.Server.Domain.Measurements.Contract.DataViews;

namespace SollaRix.Server.Domain.Measurements.DataViews.Models;

/// <summary>
/// Maps the view type by name: the model and the contract number their members differently.
/// </summary>
public static class DataViewTypeExtensions
{
    public static DataViewTypeDto ToDto(this DataViewType type) => type switch
    {
        DataViewType.MultiCell => DataViewTypeDto.MultiCell,
        DataViewType.SingleCell => DataViewTypeDto.SingleCell,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };

    public static DataViewType ToModel(this DataViewTypeDto type) => type switch
    {
        DataViewTypeDto.MultiCell => DataViewType.MultiCell,
        DataViewTypeDto.SingleCell => DataViewType.SingleCell,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };
}
