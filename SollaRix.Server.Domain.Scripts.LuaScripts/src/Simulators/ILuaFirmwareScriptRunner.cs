/*
 * Declares what a Lua firmware script runner offers its scripts: log and file output, progress and
 * state reports, input and output variables, device requests, calibration and EEPROM writes,
 * filter and recording settings, and exit.
 */
using NorraVio.Device.Messages.Scripts.Commands;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;

public interface ILuaFirmwareScriptRunner
{
    ScriptWorkConfiguration Configuration { get; }
    void Print(object severity, string message);
    void Write(string fileName, bool record, string data);
    void Write_CSV_Data(string fileName, bool record, string data);
    void Write_CSV_Header(string fileName, object header);
    void SetScriptProgress(double cycle, double step, double progress);
    void SetScriptExecutionState(string state);
    /// <summary>
    /// Takes a variable-length object array, so a script can pass any number and mix of values in
    /// one call.
    /// </summary>
    object SetOutputVariable(params object[] values);
    object GetInputVariable(string key);
    double RequestTemperature(params object[] p0);
    bool SelfCal(params object[] args);
    bool EEPROM_WriteTag(params object[] args);
    bool EEPROM_WriteCal(params object[] args);
    void Filter(params double[] args);
    void SetRecordingCriteria(double v12, double v1R, double v2R, double i, double t);
    bool Exit();

   
}
