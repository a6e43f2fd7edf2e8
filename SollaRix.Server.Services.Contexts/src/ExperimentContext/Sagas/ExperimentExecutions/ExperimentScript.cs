/*
 * Versioned response carrying a script's id, type and ushort body, together with its hash,
 * configured flag and configuration text.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions
{
    public class ExperimentScript : ResponseBase
    {
        public Guid ScriptId { get; set; }
        public ushort[]? Body { get; set; }
        public string? Hash { get; set; }
        public bool Configured { get; set; }

        public string? Configuration { get; set; }


        public ScriptTypeEnum ScriptType { get; set; }

        /// <summary>
        /// Only Body, ScriptType and ScriptId are set here; Hash and Configuration stay null and
        /// Configured stays false until they are assigned.
        /// </summary>
        public ExperimentScript(Guid responseId, long versionNumber, ushort[]? body, ScriptTypeEnum scriptType, Guid scriptId)
               : base(responseId, versionNumber)
        {
            Body = body;
            ScriptType = scriptType;
            ScriptId = scriptId;
        }

    }
}
