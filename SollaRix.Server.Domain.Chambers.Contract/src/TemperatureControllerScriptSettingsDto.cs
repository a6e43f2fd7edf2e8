/*
 * Holds a temperature controller's hard limits and optional specified range, and sorts a setpoint
 * into one of three results: null when acceptable, a blocking error when outside the hard limits,
 * or a warning when only outside the specified range.
 */
namespace SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;

public class TemperatureControllerScriptSettingsDto
{
    public required double MinTemperature { get; set; }
    public required double MaxTemperature { get; set; }
    
    public double? MaxSpecifiedTemperature { get; set; }
    public double? MinSpecifiedTemperature { get; set; }
    
    /// <summary>
    /// A false isWarning marks a rejected setpoint. True is advisory only.
    /// </summary>
    public (bool isWarning, string message)? IsTemperatureOk(double setPointTemperature,string temperatureControllerName)
    {

        if (setPointTemperature < MinTemperature || setPointTemperature > MaxTemperature)
        {
            return (false, $"Temperature must be between {MinTemperature} and {MaxTemperature} for {temperatureControllerName}.");
        }

        // A null MinSpecifiedTemperature makes both lifted comparisons false, so an unset bound
        // never warns. For example, with MinTemperature -40, MinSpecifiedTemperature -20 and
        // setpoint -30, this returns a warning.
        if (setPointTemperature < MinSpecifiedTemperature && MinSpecifiedTemperature > MinTemperature)
        {
            
            return (true, $"Setpoint below {MinSpecifiedTemperature}°C is outside the specification for {temperatureControllerName}. Reaching the Setpoint cannot be guaranteed.");

        }
        // Mirrors the lower check. A specified maximum at or above MaxTemperature gives no
        // warning.
        if (setPointTemperature > MaxSpecifiedTemperature  && MaxSpecifiedTemperature < MaxTemperature)
        {
            return (true, $"Setpoint above {MaxSpecifiedTemperature}°C is outside the specification for {temperatureControllerName}. Reaching the Setpoint cannot be guaranteed.");
        }

        return null;
    }
}
