/*
 * Exposes a read-write FileListId Guid on commands implementing this interface, readable through
 * one shared type.
 */
using System;
using Polly;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public interface IFileListId : ICommand
{
    Guid FileListId { get; set; }
}
