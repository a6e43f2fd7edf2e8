/*
 * Pairs a bandwidth setting with a current range setting for a step, both typed from the Models
 * namespace.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently
{
    public record ComposerStepRangesDto
    {
        public ComposerStepRangeBandwidth Bandwidth { get; set; }
        public ComposerStepRangeCurrentRange CurrentRange { get; set; }
    }
}
