/*
 * Component command shape exposing the path of a log file as a string.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;

public interface ILogToFilePath : ICommand
{
    public string LogToFilePath { get; set; }
}
