/*
 * Holds CPU temperature, CPU, HDD and RAM utilisation figures with an UpdatedOn time; this code
 * fixes no units or ranges.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record UtilizationDto
{
    public double CpuTemperature { get; set; }
    public double CpuUtilisation { get; set; }
    public double HddUtilisation { get; set; }
    public double RamUtilisation { get; set; }
    public DateTimeOffset UpdatedOn { get; set; }
}
