/*
 * Lists test cell transitions as bit flags, so several can be allowed in one value.
 * StringEnumConverter writes them to JSON by name rather than number. For example, Assemble |
 * Assign is 0x0006 and is written as "Assemble, Assign".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Notification.SignalR;

[JsonConverter(typeof(StringEnumConverter))]
[Flags]
public enum AcceptableTestCellTransitionsEnum
{
   NoTransition = 0x0000,
   Disassemble = 0x0001,
   Assemble = 0x0002,
   Assign = 0x0004,
   Run = 0x0008,
   Insert =  0x0020,
   StopCell =  0x0040,
   ChangeTestCellType = 0x0080,
   ChangeTestCellTag = 0x0100,
   ChangeElectrodeWeight = 0x0200,
   AddTestCellToCellGroup = 0x0400,
   RemoveTestCellFromCellGroup = 0x0800,
   AddTestCellAsAvailable = 0x1000,
   RemoveTestCellAsAvailable = 0x2000,
   RemoveAssignment = 0x4000,
   /// <summary>
   /// All 31 low bits are set, so HasFlag on Unknown is true for every other member.
   /// </summary>
   Unknown = 0x7FFFFFFF
}
