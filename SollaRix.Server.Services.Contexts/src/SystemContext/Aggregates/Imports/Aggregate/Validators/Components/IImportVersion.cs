/*
 * Component command shape carrying an import version as a string rather than a parsed version.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using System;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators.Components;

public interface IImportVersion : ICommand
{
    public string Version { get; set; }
}
