namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models
{
    /// <summary>
    /// Implementation of <see cref="IStepTypeConfiguration"/> interface for the step type 'Constant Current'
    /// </summary>
    public record StepTypeConstantCurrentConfiguration : IStepTypeConfiguration
    {
        /// <summary>
        /// Starts as a new CurrentSet, so a default-constructed step never holds null.
        /// </summary>
        public CurrentSet Current { get; set; } = new();
    }
}
