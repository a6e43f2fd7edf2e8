/*
 * Component command shape exposing the user name used for logging over AMQP, as a plain string.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;


public interface ILogToAmqpUsername : ICommand
{
    public string LogToAmqpUsername { get; set; }
}
