/*
 * Exposes an init-only ScriptComposerId Guid, which stays fixed after the command is initialized.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public interface IScriptComposerId : ICommand
{
    Guid ScriptComposerId { get; init; }
}
