/*
 * Uses one bit per electrode for on and another bit for off, so modes combine with OR. For
 * example, WorkingElectrodeOn | ReferenceElectrodeOn is 0b000110, which is 6. Off is 0, the empty
 * set. The EnumMember values equal the member names, so JSON output via StringEnumConverter stays
 * the plain names.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Notification.SignalR;

[JsonConverter(typeof(StringEnumConverter))]
[Flags]
public enum ElectrodeModeEnum
{
   [EnumMember(Value = "Off")]Off = 0b000000,
   [EnumMember(Value = "CounterElectrodeOn")]CounterElectrodeOn = 0b000001,
   [EnumMember(Value = "WorkingElectrodeOn")]WorkingElectrodeOn = 0b000010,
   [EnumMember(Value = "ReferenceElectrodeOn")]ReferenceElectrodeOn = 0b000100,
   [EnumMember(Value = "CounterElectrodeOff")]CounterElectrodeOff = 0b001000,
   [EnumMember(Value = "WorkingElectrodeOff")]WorkingElectrodeOff = 0b010000,
   [EnumMember(Value = "ReferenceElectrodeOff")]ReferenceElectrodeOff = 0b100000,
}
