/*
 * Subscribable single query whose result is a string, tagged with entity name System and taking a
 * root password.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Updates
{
	[EntityInformation(Name = "System")]
	public class GetAvailableVersionQuery : ISubscribableSingleQuery<string>
	{
		public string RootPassword { get; init; } = string.Empty;
	}
}
