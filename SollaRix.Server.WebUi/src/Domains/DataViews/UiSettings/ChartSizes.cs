namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

/// <summary>
/// How large the charts of a data view page are drawn: a fixed height (Small..ExtraLarge) or a number of columns.
/// </summary>
public enum ChartSizes
{
    Small,
    Medium,
    Large,
    ExtraLarge,
    One,
    Two,
    Three,
}
