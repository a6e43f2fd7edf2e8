/*
 * Subscribable single query with a string result and no inputs, tagged with entity name System.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Updates
{
	[EntityInformation(Name = "System")]
	public class GetCurrentVersionQuery : ISubscribableSingleQuery<string>
	{
	}
}
