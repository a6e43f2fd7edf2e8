namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models
{
    /// <summary>
    /// Implementation of <see cref="IStepTypeConfiguration"/> interface for the step type 'Constant Voltage'
    /// </summary>
    public record StepTypeConstantVoltageConfiguration : IStepTypeConfiguration
    {
        /// <summary>
        /// Starts as a new VoltageSet, so a default-constructed step never holds null.
        /// </summary>
        public VoltageSet Voltage { get; set; } = new();
    }
}
