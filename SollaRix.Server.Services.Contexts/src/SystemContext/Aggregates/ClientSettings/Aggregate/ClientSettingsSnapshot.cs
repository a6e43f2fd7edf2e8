/*
 * Turns snapshots off for client settings aggregates, while still declaring a threshold of 20
 * events.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate
{
    public class ClientSettingsSnapshot : SnapshotBase
    {
        public override bool AllowSnapshots => false;
        public override int NumberOfEventsBeforeSnapshot => 20;
    }
}
