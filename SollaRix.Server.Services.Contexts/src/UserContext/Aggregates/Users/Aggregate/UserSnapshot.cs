/*
 * Snapshot state for UserAggregate, the login name and active flag, with snapshots enabled at a
 * threshold of five events.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Aggregate;

public class UserSnapshot
	: SnapshotBase
{
	public override bool AllowSnapshots => true;

	public override int NumberOfEventsBeforeSnapshot => 5;

	public string LoginName { get; set; }

	public bool IsActive { get; set; }
}
