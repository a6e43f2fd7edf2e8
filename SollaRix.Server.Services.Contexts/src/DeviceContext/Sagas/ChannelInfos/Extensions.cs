/*
 * Maps a device channel type to the contract's channel info type one-to-one, with any value
 * outside the three named cases falling back to NoHardware.
 */
using SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos;
using ChannelInfoType = SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos.ChannelInfoType;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.ChannelInfos;

public static class Extensions
{
    public static ChannelInfoType ToChannelInfoType(this ChannelType type) =>
        type switch
        {
            ChannelType.ChannelBoard => ChannelInfoType.ChannelBoard,
            ChannelType.MainBoard => ChannelInfoType.MainBoard,
            ChannelType.NoHardware => ChannelInfoType.NoHardware,
            _ => ChannelInfoType.NoHardware
        };
}
