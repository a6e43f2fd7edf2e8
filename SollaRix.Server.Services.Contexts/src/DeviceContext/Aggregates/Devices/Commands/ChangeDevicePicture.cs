/*
 * Command carrying a device picture as one string property named for Base64 text; no decoding or
 * size check happens here.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class ChangeDevicePicture : CommandBase
    {
        public string Base64Picture { get; set; }
    }
}
