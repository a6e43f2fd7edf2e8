/*
 * Written to JSON by name via StringEnumConverter. The values run 0 to 6, then jump to 99.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Notification.SignalR;

[JsonConverter(typeof(StringEnumConverter))]
public enum ComposerStepTypeEnum
{
   Off = 0,
   ConstantVoltage = 1,
   ConstantCurrent = 2,
   OpenCircuitVoltage = 3,
   VoltageScan = 4,
   PotentiostaticElectricalImpedanceSpectroscopy = 5,
   GalvanostaticElectricalImpedanceSpectroscopy = 6,
   /// <summary>
   /// Because of the gap after 6, code cannot treat the values as one contiguous range.
   /// </summary>
   CustomScript              = 99
}
