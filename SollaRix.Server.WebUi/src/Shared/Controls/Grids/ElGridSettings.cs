/*
 * Settings for a grid: initial page, page size, selection mode, search, row height and hover
 * effect.
 */
namespace SollaRix.Server.WebUi.Shared.Controls.Grids;

public record ElGridSettings
{
    #region Public Properties

    public int? InitialPageIndex { get; set; }

    /// <summary>
    /// Defaults to 10 rows, while the initial page index defaults to null.
    /// </summary>
    public int? InitialPageSize { get; set; } = 10;

    public ElGridSelectionMode SelectionMode { get; set; } = ElGridSelectionMode.SingleSelect;

    public bool EnableMultiSelect
    {
        get => SelectionMode == ElGridSelectionMode.MultiSelect;
        // True switches to MultiSelect; false leaves SelectionMode unchanged, so it does not
        // restore SingleSelect.
        init
        {
            if (value)
                SelectionMode = ElGridSelectionMode.MultiSelect;
        }
    } 

    public bool EnableSearch { get; set; }

    public string? MinRowHeight { get; set; } = "0";

    public bool HoverEffect { get; set; } = true;

    #endregion
}
