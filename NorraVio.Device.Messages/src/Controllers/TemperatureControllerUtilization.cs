/*
 * Two records carry the same five host readings: CPU temperature, CPU, RAM and disk utilisation,
 * and an UpdatedOn timestamp. UtilisationChangedDto is sealed, implements IDto and requires all
 * five values. UtilizationDto requires none of them, so any unset reading stays 0 and UpdatedOn
 * stays default(DateTimeOffset). Each record's copy constructor copies all five values and backs
 * its `with` clones.
 */
using System.Diagnostics.CodeAnalysis;
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers
{
    public sealed record UtilisationChangedDto : IDto
    {
        public required double CpuTemperature { get; set; }
        public required double CpuUtilisation { get; set; }
        public required double RamUtilisation { get; set; }
        public required double HddUtilisation { get; set; }

        public required DateTimeOffset UpdatedOn { get; set; }

        /// <summary>
        /// Private is allowed here because the record is sealed; SetsRequiredMembers lets the
        /// generated clone call it without the required-member check.
        /// </summary>
        [SetsRequiredMembers]
        private UtilisationChangedDto(UtilisationChangedDto original)
        {
            CpuTemperature = original.CpuTemperature;
            CpuUtilisation = original.CpuUtilisation;
            RamUtilisation = original.RamUtilisation;
            HddUtilisation = original.HddUtilisation;
            UpdatedOn = original.UpdatedOn;
        }

        public UtilisationChangedDto()
        {
        }
    }

    public record UtilizationDto
    {
        public double CpuTemperature { get; set; }
        public double CpuUtilisation { get; set; }
        public double HddUtilisation { get; set; }
        public double RamUtilisation { get; set; }

        public DateTimeOffset UpdatedOn { get; set; }

        /// <summary>
        /// Needs no SetsRequiredMembers, since none of this record's properties is required.
        /// </summary>
        protected UtilizationDto(UtilizationDto original)
        {
            CpuTemperature = original.CpuTemperature;
            CpuUtilisation = original.CpuUtilisation;
            HddUtilisation = original.HddUtilisation;
            RamUtilisation = original.RamUtilisation;
            UpdatedOn = original.UpdatedOn;
        }

        public UtilizationDto()
        {
        }
    }
}
