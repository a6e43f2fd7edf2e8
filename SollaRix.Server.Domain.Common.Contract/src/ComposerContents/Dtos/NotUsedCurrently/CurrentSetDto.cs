/*
 * Specifies a current setting as a selection, a numeric current and the unit that value is
 * expressed in.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently
{
    public record CurrentSetDto
    {
        public CurrentSelectionDto VoltageSelection { get; set; }

        public double Current { get; set; }

        public CurrentSetUnitDto SetUnit { get; set; }
    }
}
