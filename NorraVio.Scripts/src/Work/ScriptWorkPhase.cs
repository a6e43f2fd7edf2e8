/*
 * Phases of script work, from Init through TemperatureControl to Script.
 */
namespace NorraVio.Scripts.Work;

public enum ScriptWorkPhase
{
    Init,

    Reset,

    TemperatureControl,

    Script
}
