/*
 * Aggregate event carrying a composer name, an IComposerScript and a ScriptTypeEnum, all of them
 * settable.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events;

public interface IComposerCreated : IAggregateEvent
{
	string Name { get; set; }
	IComposerScript Script { get; set; }
	ScriptTypeEnum ScriptType { get; set; }
}
