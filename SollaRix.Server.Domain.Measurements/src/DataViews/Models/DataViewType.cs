/*
 * Kinds of data view. MultiCell is zero and is the default. The repository looks up SingleCell
 * views per script execution.
 */
namespace SollaRix.Server.Domain.Measurements.DataViews.Models;

public enum DataViewType
{
    MultiCell = 0,
    SingleCell = 1
}
