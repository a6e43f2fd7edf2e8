/*
 * Holds one preview row's values and line number, or an ellipsis marker row.
 */
namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections.DataLoaders;

public sealed record StreamPreviewLine(bool IsEllipsis, long? LineNumber, string[] Values)
{
    /// <summary>
    /// Each access builds a new marker with no line number and empty values.
    /// </summary>
    public static StreamPreviewLine Ellipsis => new(true, null, []);
}
