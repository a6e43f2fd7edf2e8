/*
 * Defines a command that carries a target and a set of script files to import against it.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Scripts.Contract.Requests
{
    [EntityInformation(Name = ScriptConstants.ScriptEntityName)]
    public class ImportScriptCommand : BaseCommand
    {
        /// <summary>
        /// The null! initializer means the property is null until an initializer sets it.
        /// </summary>
        public IScriptTarget ScriptTarget { get; init; } = null!;

        /// <summary>
        /// Starts empty, so an import with no files sees zero items.
        /// </summary>
        public ImportScriptCommandItem[] Files { get; init; } = Array.Empty<ImportScriptCommandItem>();
    }
}
