/*
 * Written to JSON by name via StringEnumConverter. Off is 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Notification.SignalR;

[JsonConverter(typeof(StringEnumConverter))]
public enum ComposerStepModeEnum
{
   Off = 0,
   Galvanostat = 1,
   Potentiostat = 2
}
