/*
 * Holds a step's recording criteria as three voltage values in millivolts and one current value in
 * milliamperes.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently
{
    public record ComposerStepRecordingCriteriaDto
    {
        public double V12MilliVolts { get; set; }
        public double V1RMilliVolts { get; set; }
        public double V2RMilliVolts { get; set; }
        public double IMilliAmpere { get; set; }
    }
}
