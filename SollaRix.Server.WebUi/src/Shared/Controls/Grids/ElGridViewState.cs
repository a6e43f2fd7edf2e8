/*
 * Groups a grid's current search, page and item states keyed by Guid.
 */
namespace SollaRix.Server.WebUi.Shared.Controls.Grids;

public class ElGridViewState
{
    #region Public Properties

    /// <summary>
    /// Each member is required, so initializers must set all three.
    /// </summary>
    public required ElGridSearch Search { get; set; }

    public required ElGridPage Page { get; set; }

    public required Dictionary<Guid, ElGridItemState> ItemStates { get; set; }

    #endregion
}
