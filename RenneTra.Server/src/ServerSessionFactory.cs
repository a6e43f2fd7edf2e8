/*
 * Builds server sessions lazily: Create returns a Lazy that constructs a ServerSession on the
 * first read of Value. The session gets the config's key and stream, a new logger from the
 * delegate, and the connection shared by every session this factory makes. Because the session
 * starts fetching and publishing in its constructor, nothing begins until Value is read.
 */
using RenneTra.Server.Mqtt;
using RenneTra.Shared;
using Microsoft.Extensions.Logging;
using System;

namespace RenneTra.Server
{
    public class ServerSessionFactory : IFactory<IServerSession, ServerSessionConfig>
    {
        private readonly Func<ILogger<ServerSession>> _loggerFactory;
        private readonly IMqttServerConnection _serverConnection;

        public ServerSessionFactory(Func<ILogger<ServerSession>> loggerFactory, IMqttServerConnection serverConnection)
        {
            _loggerFactory = loggerFactory;
            _serverConnection = serverConnection;
        }

        public Lazy<IServerSession> Create(ServerSessionConfig config)
        {
            return new Lazy<IServerSession>(() => new ServerSession(config.Key, _loggerFactory.Invoke(), config.Stream, _serverConnection));
        }
    }
}
