/*
 * Holds the grid's search term, which starts empty rather than null.
 */
namespace SollaRix.Server.WebUi.Shared.Controls.Grids;

public record ElGridSearch
{
    #region Public Properties

    public string Term { get; set; } = string.Empty;

    #endregion
}
