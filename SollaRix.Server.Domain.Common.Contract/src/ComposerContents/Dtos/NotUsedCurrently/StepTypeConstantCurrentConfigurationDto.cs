/*
 * Supplies the constant-current form of ComposerStepDto.TypeConfiguration by implementing
 * IStepTypeConfigurationDto.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently
{
    public record StepTypeConstantCurrentConfigurationDto : IStepTypeConfigurationDto
    {
        /// <summary>
        /// Starts as a new CurrentSetDto instead of null.
        /// </summary>
        public CurrentSetDto Current { get; set; } = new();
    }
}
