/*
 * Holds CPU temperature and CPU, disk and RAM utilisation, with the offset-aware time they were
 * updated.
 */
using System;

namespace NorraVio.Device.Messages.Messages {
    public class UtilizationDto {
        public double CpuTemperature { get; set; }
        public double CpuUtilisation { get; set; }
        public double HddUtilisation { get; set; }
        public double RamUtilisation { get; set; }
        public DateTimeOffset UpdatedOn { get; set; }
    }
}
