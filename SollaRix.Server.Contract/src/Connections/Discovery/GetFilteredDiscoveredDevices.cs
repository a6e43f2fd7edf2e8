using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Connections.Discovery;

/// <summary>
/// Pages through the discovered controllers; Filter matches their names.
/// </summary>
public class GetFilteredDiscoveredDevices : GetFilteredQuery
{
}
