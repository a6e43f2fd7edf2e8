/*
 * Exposes a read-write NewScriptId Guid on commands implementing this interface.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public interface INewScriptId : ICommand
{
    Guid NewScriptId { get; set; }
}
