/*
 * Defines a command that carries the ids of the scripts to delete.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Scripts.Contract.Requests
{
    [EntityInformation(Name = ScriptConstants.ScriptEntityName)]
    public class DeleteScriptCommand : BaseCommand
    {
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public Guid[] ScriptIds { get; init; } = Array.Empty<Guid>();
    }
}
