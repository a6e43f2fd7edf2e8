/*
 * Read-model record that carries a custom script change from ChangeCustomScriptSaga's command
 * handler to its later event handlers. The inherited ResponseId holds the command's correlation id
 * and is the key those handlers look it up by.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts
{
    public class ChangeCustomScriptSagaEntity
        : ResponseBase
    {
        public ChangeCustomScriptSagaEntity(Guid responseId, long versionNumber, Guid scriptId, Guid composerId, ushort[] customScriptBody, string customScriptHash, Guid experimentId, Guid cellGroupId) : base(responseId, versionNumber)
        {
            ScriptId = scriptId;
            ComposerId = composerId;
            CustomScriptBody = customScriptBody;
            CustomScriptHash = customScriptHash;
            ExperimentId = experimentId;
            CellGroupId = cellGroupId;
        }

        public Guid ScriptId { get; set; }
        public Guid ComposerId { get; set; }
        /// <summary>
        /// Kept as ushort values, the same form the saga passes on in CreateScriptConfiguration.
        /// </summary>
        public ushort[] CustomScriptBody { get; set; }
        public string CustomScriptHash { get; set; }
        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
    }
}
