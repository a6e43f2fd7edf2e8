// Stand-in for EventStore.ClientAPI's projections manager (the client package cannot be had): it
// drives the projections of the in-process store (EventStoreServer) at the address it is given.
using System.Net;
using EventStore.ClientAPI.SystemData;

namespace EventStore.ClientAPI.Projections
{
    public sealed class ProjectionDetails
    {
        /// <summary>
        /// Mode is always Continuous and Status only Running or Stopped in this stub, whereas the
        /// client reads both from the server's reply, where other values can occur.
        /// </summary>
        internal ProjectionDetails(string name, bool enabled)
        {
            Name = name;
            EffectiveName = name;
            Mode = "Continuous";
            Status = enabled ? "Running" : "Stopped";
        }

        public string Name { get; }
        public string EffectiveName { get; }
        public string Mode { get; }
        public string Status { get; }
    }

    public class ProjectionsManager
    {
        private readonly ILogger _log;
        private readonly string _key;

        /// <summary>
        /// operationTimeout and every userCredentials argument are ignored in this stub, unlike the
        /// client, which applies them to its HTTP requests.
        /// </summary>
        public ProjectionsManager(ILogger log, EndPoint httpEndPoint, TimeSpan operationTimeout)
        {
            _log = log;
            _key = httpEndPoint switch
            {
                IPEndPoint ip => EventStoreServer.KeyOf(ip.Address.ToString()),
                DnsEndPoint dns => EventStoreServer.KeyOf(dns.Host),
                _ => throw new ArgumentException("An IP or DNS end point is needed.", nameof(httpEndPoint))
            };
        }

        private Task Run(string command, string name, Action<EventStoreServer> action)
        {
            var server = EventStoreServer.Acquire(_key);
            try
            {
                action(server);
                _log.Debug("Projection {0}: {1}", name, command);
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Projection {0}: {1} failed", name, command);
                return Task.FromException(ex);
            }
            finally
            {
                EventStoreServer.Release(_key);
            }
        }

        public Task EnableAsync(string name, UserCredentials? userCredentials = null) =>
            Run("enable", name, server => server.SetProjectionEnabled(name, true));

        public Task DisableAsync(string name, UserCredentials? userCredentials = null) =>
            Run("disable", name, server => server.SetProjectionEnabled(name, false));

        public Task CreateContinuousAsync(string name, string query, UserCredentials? userCredentials = null) =>
            Run("create", name, server => server.CreateContinuous(name, query));

        public Task UpdateQueryAsync(string name, string query, UserCredentials? userCredentials = null) =>
            Run("update query", name, server => server.UpdateQuery(name, query));

        public Task<List<ProjectionDetails>> ListContinuousAsync(UserCredentials? userCredentials = null)
        {
            var server = EventStoreServer.Acquire(_key);
            try
            {
                return Task.FromResult(server.ListProjections().Select(p => new ProjectionDetails(p.Name, p.Enabled)).ToList());
            }
            finally
            {
                EventStoreServer.Release(_key);
            }
        }
    }
}
