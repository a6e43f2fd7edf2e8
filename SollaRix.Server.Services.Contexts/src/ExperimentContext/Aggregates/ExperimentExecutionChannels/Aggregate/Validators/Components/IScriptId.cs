/*
 * Exposes a read-write ComposerId Guid on commands implementing this interface, readable through
 * one type.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

public interface IScriptId : ICommand
{
    Guid ComposerId { get; set; }
}
