/*
 * Pipeline message that carries CPU, RAM and disk utilisation and CPU temperature as decimals.
 * Every property is settable, and record equality compares all six values.
 */
using System;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages
{
    public sealed record SystemStatisticsMessage : IPipelineMessage
    {
        public decimal CpuUtilisation { get; set; }
        public decimal RamUtilisation { get; set; }
        public decimal HddUtilisation { get; set; }
        public decimal CpuTemperature { get; set; }
        public Guid EventId { get; set; }
        public DateTimeOffset Created { get; set; }
    }
}
