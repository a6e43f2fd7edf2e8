/*
 * Defines a command that carries the data for creating or updating a script and is tagged with the
 * Script entity name. Every property is nullable, so a caller can leave any of the id, name,
 * description, content or target unset.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Domain.Common.Contract.Scripts;

namespace SollaRix.Server.Domain.Scripts.Contract.Requests
{
    [EntityInformation(Name = ScriptConstants.ScriptEntityName)]
    public class CreateOrUpdateScriptCommand : BaseCommand, INewScriptCommand
    {
        /// <summary>
        /// Only this property is init-only; it starts as null and cannot be changed after
        /// construction, unlike the settable fields below.
        /// </summary>
        public Guid? ScriptId { get; init; } = null!;

        public string? Name { get; set; }
        public string? Description { get; set; }

        public IScriptContent? Content { get; set; }

        public IScriptTarget? ScriptTarget { get; set; }
    }

}
