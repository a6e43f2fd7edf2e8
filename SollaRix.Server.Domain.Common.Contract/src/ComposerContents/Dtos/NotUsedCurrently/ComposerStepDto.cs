/*
 * Describes one script step: its type, recording criteria, groups of limits, ranges and a
 * type-specific configuration object.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently
{
    public record ComposerStepDto
    {
        public ComposerStepTypeDto Type { get; set; }
        public ComposerStepRecordingCriteriaDto StepRecordingCriteria { get; set; } = new();
        public ComposerLimitGroupDto[] Limits { get; set; } = [];
        public ComposerStepRangesDto Ranges { get; set; } = new();
        /// <summary>
        /// Unlike StepRecordingCriteria, Limits and Ranges, this has no initializer, so it is null
        /// until assigned.
        /// </summary>
        public IStepTypeConfigurationDto TypeConfiguration { get; set; }
    }
}
