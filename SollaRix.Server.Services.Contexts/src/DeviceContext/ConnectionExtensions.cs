/*
 * Maps the contract-side channel type enum to the domain enum of the same name, case by case
 * rather than by numeric cast, so the two enums need not share underlying values.
 */
using Connections = SollaRix.Server.Contract.Connections;

namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    public static class ConnectionExtensions
    {
        public static ChannelType ToDomainChannelType(this Connections.ChannelType channelType)
        {
            switch (channelType)
            {
                case Connections.ChannelType.NoHardware:
                    return ChannelType.NoHardware;
                case Connections.ChannelType.MainBoard:
                    return ChannelType.MainBoard;
                case Connections.ChannelType.ChannelBoard:
                    return ChannelType.ChannelBoard;
                // Any contract value without a case here, such as an undefined integer cast to the
                // enum, throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(channelType), channelType, null);
            }
        }
    }
}
