/*
 * Response for the server version query, carrying the running and available versions and a success
 * flag. It creates its own random id in its constructor instead of taking one.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.ServerUpdate
{
    public class CurrentServerVersion : IResponse
    {
        public CurrentServerVersion()
        {
            ResponseId = Guid.NewGuid();
        }

        public Version CurrentVersion { get; set; }

        public Version AvailableVersion { get; set; }

        public Guid ResponseId { get; }

        public bool IsSuccessful { get; set; }
    }
}
