/*
 * Names three data view kinds; SingleCell is 0, hence the default.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

public enum DataViewTypeDto
{
    SingleCell,
    MultiCell,
    SlotToSlot,
}
