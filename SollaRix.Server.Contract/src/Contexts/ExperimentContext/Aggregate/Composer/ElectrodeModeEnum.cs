/*
 * Flags enum of electrode switch states that JSON carries as names. Each member has its own bit,
 * so states combine with bitwise OR; for example, CounterElectrodeOn | WorkingElectrodeOn is 3.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

[JsonConverter(typeof(StringEnumConverter))]
[Flags]
public enum ElectrodeModeEnum
{
	/// <summary>
	/// Off is zero and so is not a bit; HasFlag(Off) is true for any value.
	/// </summary>
	[EnumMember(Value = "Off")]
	Off = 0,
	[EnumMember(Value = "CounterElectrodeOn")]
	CounterElectrodeOn = 1,
	[EnumMember(Value = "WorkingElectrodeOn")]
	WorkingElectrodeOn = 2,
	[EnumMember(Value = "ReferenceElectrodeOn")]
	ReferenceElectrodeOn = 4,
	[EnumMember(Value = "CounterElectrodeOff")]
	CounterElectrodeOff = 8,
	[EnumMember(Value = "WorkingElectrodeOff")]
	WorkingElectrodeOff = 16,
	[EnumMember(Value = "ReferenceElectrodeOff")]
	ReferenceElectrodeOff = 32,
}
