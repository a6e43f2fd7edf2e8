/*
 * Holds one DC voltage setting as a selection, a numeric value and its unit.
 */
namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models
{
    /// <summary>
    /// Set containing DC voltage configuration
    /// </summary>
    public record VoltageSet
    {
        public VoltageSelection VoltageSelection { get; set; }

        /// <summary>
        /// Read together with SetUnit, which defaults to VoltRelative.
        /// </summary>
        public double Voltage { get; set; }

        public VoltageSetUnit SetUnit { get; set; } = VoltageSetUnit.VoltRelative;
    }
}
