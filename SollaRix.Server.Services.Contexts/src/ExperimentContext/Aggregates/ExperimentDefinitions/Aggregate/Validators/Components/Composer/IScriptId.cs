/*
 * Exposes a read-write ScriptId Guid on commands implementing this interface, readable through one
 * type.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;

public interface IScriptId : ICommand
{
    Guid ScriptId { get; set; }
}
