/*
 * Builds display names for data-source slots from either an execution reference DTO or a tree
 * execution payload; both overloads pass the cell reference and script name to the string
 * overload.
 */
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceGridSelection;

public class DataSourceSelectionHelpers
{
    public static string GenerateNewNameForSlot(ScriptExecutionReferenceDto dto, DataViewDto dataView)
    {
        // A null reference gives an empty name instead of throwing.
        if (dto == null)
        {
            return string.Empty;
        }

        return GenerateNewNameForSlot(dto.TestCell.CellTag, dto.Script.ScriptName, dataView);
    }

    public static string GenerateNewNameForSlot(GenericTreeItemExecutionPayload execution, DataViewDto dataView)
    {
        return GenerateNewNameForSlot(execution.TestCell.ToTestCellReferenceString(), execution.Script.ScriptName, dataView);
    }

    public static string GenerateNewNameForSlot(string cellTagReference, string scriptName, DataViewDto dataView)
    {
        // The slot name is the cell tag reference exactly as given, so "A1" yields "A1".
        return cellTagReference;
    }
}
