/*
 * Component command shape exposing the password used for logging over AMQP, as a plain string.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;


public interface ILogToAmqpPassword : ICommand
{
    public string LogToAmqpPassword { get; set; }
}
