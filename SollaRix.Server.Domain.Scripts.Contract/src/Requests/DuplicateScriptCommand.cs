/*
 * Defines a command for duplicating the script named by an id, optionally under a new name,
 * description or script type, and for a given target.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Scripts.Contract.Requests
{
    [EntityInformation(Name = ScriptConstants.ScriptEntityName)]
    public class DuplicateScriptCommand : BaseCommand, INewScriptCommand
    {
        /// <summary>
        /// Unlike the create-or-update command, this id is a non-nullable Guid, and it defaults to
        /// Guid.Empty.
        /// </summary>
        public Guid ScriptId { get; init; } = default!;

        public string? Name { get; set; }
        public string? Description { get; set; }

        public ScriptTypeDto? TargetScriptType { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until a caller sets it.
        /// </summary>
        public IScriptTarget ScriptTarget { get; set; }
    }
}
