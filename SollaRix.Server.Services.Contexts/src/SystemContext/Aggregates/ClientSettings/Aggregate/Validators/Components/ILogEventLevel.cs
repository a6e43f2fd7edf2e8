/*
 * Component command shape exposing a Serilog event level, which is nullable so a command may carry
 * none.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;

public interface ILogEventLevel : ICommand
{
    public SerilogLogEventLevelEnum? LogEventLevel { get; set; }
}
