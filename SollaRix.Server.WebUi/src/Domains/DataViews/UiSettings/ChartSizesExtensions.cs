/*
 * Maps each ChartSizes value to a short label, such as "Charts: XL" or "Columns: 2". Any other
 * value falls back to its enum name.
 */
namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

public static class ChartSizesExtensions
{
    public static string ToHumanText(this ChartSizes size) => size switch
    {
        ChartSizes.Small => "Charts: S",
        ChartSizes.Medium => "Charts: M",
        ChartSizes.Large => "Charts: L",
        ChartSizes.ExtraLarge => "Charts: XL",
        ChartSizes.One => "Columns: 1",
        ChartSizes.Two => "Columns: 2",
        ChartSizes.Three => "Columns: 3",
        _ => size.ToString()
    };
}
