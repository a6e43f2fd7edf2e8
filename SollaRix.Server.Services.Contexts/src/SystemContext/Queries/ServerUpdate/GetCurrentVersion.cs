/*
 * Defines the server version query and its handler. If the query asks for it, the handler first
 * has the updater check online for a newer version, passing the supplied root password. It then
 * reads the current and available versions into a response. Any failure is logged and rethrown,
 * with authentication failures getting their own message, so this handler only ever returns
 * responses marked successful.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.ServerUpdate
{
    public class GetCurrentServerVersion : IQuery
    {
        public GetCurrentServerVersion()
        {
        }

        /// <summary>
        /// When false, the online check is skipped and CheckForNewVersionRootPassword is not used.
        /// </summary>
        public bool CheckForNewVersion { get; set; }

        public string CheckForNewVersionRootPassword { get; set; }

        public Guid CorrelationId { get; init; }
    }

    public class GetCurrentVersion : IHandleSingleQuery<GetCurrentServerVersion, CurrentServerVersion>
    {
        private readonly IServerUpdater _updater;
        private readonly ILogger<GetCurrentVersion> _logger;

        public GetCurrentVersion(IServerUpdater updater, ILogger<GetCurrentVersion> logger)
        {
            _updater = updater;
            _logger = logger;
        }

        public async Task<CurrentServerVersion> HandleAsync(GetCurrentServerVersion query, CancellationToken token)
        {
            try
            {
                // The online check runs before the two reads below, so the available version read
                // afterwards comes after any update from the check.
                if (query.CheckForNewVersion == true)
                {
                    await _updater.CheckOnlineForAvailableVersionAsync(query.CheckForNewVersionRootPassword).ConfigureAwait(false);
                }

                // IsSuccessful is set here because failures are rethrown below.
                return new CurrentServerVersion
                {
                    IsSuccessful = true,
                    CurrentVersion = await _updater.GetCurrentVersionAsync().ConfigureAwait(false),
                    AvailableVersion = await _updater.GetAvailableVersionAsync().ConfigureAwait(false)
                };
            }
            catch (AuthenticationException ace)
            {
                // Authentication failures are caught first because the general Exception catch
                // below would otherwise take them. Both catches use a bare throw, which keeps the
                // original stack trace.
                _logger.LogError(ace, "Authentication failed");
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not check server version");
                throw;
            }
        }
    }
}
