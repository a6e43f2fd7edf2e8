using System;

namespace SollaRix.Server.WebUi.Shared.Controls.Grids
{
    /// <summary>
    /// Represents a grid page.
    /// </summary>
    public record ElGridPage
    {
        /// <summary>
        /// Gets or sets the page size.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets the page index.
        /// </summary>
        public int Index { get; set; }
    }
}
