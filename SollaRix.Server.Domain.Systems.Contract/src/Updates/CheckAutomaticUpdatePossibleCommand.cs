/*
 * BaseCommand subclass tagged with entity name System; it adds one field, a root password, set
 * through an object initializer.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Updates
{
	[EntityInformation(Name = "System")]
	public class CheckAutomaticUpdatePossibleCommand : BaseCommand
	{
		public string RootPassword { get; init; } = string.Empty;
	}
}
