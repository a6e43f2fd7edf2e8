/*
 * Command tagged with entity name System that carries a root password, like the restart command.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Updates
{
	[EntityInformation(Name = "System")]
	public class AutomaticUpdateCommand : BaseCommand
	{
		/// <summary>
		/// Starts as an empty string, so it is not null unless a caller sets null in an
		/// initializer.
		/// </summary>
		public string RootPassword { get; init; } = string.Empty;
	}
}
