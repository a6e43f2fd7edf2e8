namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models
{
    /// <summary>
    /// Implementation of <see cref="IStepTypeConfiguration"/> interface for the step type 'Off'
    /// </summary>
    public record StepTypeOffConfiguration : IStepTypeConfiguration
    {
    }
}
