/*
 * Holds mutable CPU temperature and CPU, RAM and disk utilisation readings with their update time.
 */
namespace NorraVio.Device.State;

public class UtilizationState
{
    public double CpuTemperature { get; set; }
    public double CpuUtilisation { get; set; }
    public double RamUtilisation { get; set; }
    public double HddUtilisation { get; set; }
    public DateTimeOffset UpdatedOn { get; set; }
}
