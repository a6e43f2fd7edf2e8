/*
 * Subscribable single query that yields a DiscoveredTesterDto for the required set of network
 * addresses.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries;

[EntityInformation(Name = "DiscoveredController")]
public class CheckTester : ISubscribableSingleQuery<DiscoveredTesterDto>
{
    public required string[] NetworkAddresses { get; set; }

    /// <summary>
    /// Returns true for any context, so no query context is ever filtered out.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => true;
}
