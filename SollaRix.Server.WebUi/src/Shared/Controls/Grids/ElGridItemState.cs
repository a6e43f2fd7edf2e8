namespace SollaRix.Server.WebUi.Shared.Controls.Grids
{
    /// <summary>
    /// Represents the state of a grid item.
    /// </summary>
    public record ElGridItemState
    {
        /// <summary>
        /// Gets or sets a value indicating whether the grid item is expanded.
        /// </summary>
        public required bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the grid item is initially expanded.
        /// </summary>
        public required bool IsInitiallyExpanded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the grid item is selected.
        /// </summary>
        public required bool IsSelected { get; set; }
    }
}
