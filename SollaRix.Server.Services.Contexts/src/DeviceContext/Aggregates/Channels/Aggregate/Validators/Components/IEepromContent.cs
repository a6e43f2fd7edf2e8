/*
 * Adds a settable EepromContent string to a command that also implements ICommand and
 * ICommunicationObject.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface IEepromContent : ICommand, ICommunicationObject
    {
        public string EepromContent { get; set; }
    }
}
