/*
 * Holds the data for a command derived from CommandBase: the ids of the composer, the duplicate
 * script and its graph column.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateScripts
{
    using System;
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;

    public class DuplicateScript : CommandBase
    {
        public Guid ComposerId { get; set; }

        public Guid DuplicateScriptId { get; set; }

        public Guid DuplicateGraphColumnId { get; set; }
        /// <summary>
        /// Type to give the duplicate script, separate from the ids above.
        /// </summary>
        public ScriptTypeEnum DuplicateScriptType { get; set; }
    }
}
