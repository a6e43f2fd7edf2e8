/*
 * Carries a request to replace one script's custom body and its hash, tied to a composer,
 * experiment and cell group. ScriptId is read from the command's AggregateId, so the two can never
 * differ.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts
{
    public class ChangeCustomScriptCommand : CommandBase, IChangeCustomScript, IScriptId
    {
        /// <summary>
        /// The default! initialiser leaves this null until a caller sets it through init; nothing
        /// here checks that it was set.
        /// </summary>
        public ushort[] CustomScriptBody { get; init; } = default!;
        public string CustomScriptHash { get; init; } = default!;
        public Guid ComposerId { get; init; }
        public Guid ScriptId => AggregateId;
        public Guid ExperimentId { get; init; }
        public Guid CellGroupId { get; init; }
    }
}
