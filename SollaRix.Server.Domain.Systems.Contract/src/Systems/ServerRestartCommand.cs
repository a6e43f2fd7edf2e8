/*
 * Command derived from BaseCommand and tagged with entity name System, whose only added data is a
 * root password.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Systems
{
	[EntityInformation(Name = "System")]
	public class ServerRestartCommand : BaseCommand
	{
		public string RootPassword { get; init; } = string.Empty;
	}
}
