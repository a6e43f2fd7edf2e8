/*
 * Defines the reset-channel command, which names its target device through DeviceId, and a
 * validator that applies the shared DeviceId component rule to it.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.ResetChannels;

public class ResetChannel : CommandBase, IDeviceId 
{    
    public Guid DeviceId { get; set; }
	public ResetChannel()
	{        
	}
}

public class ResetChannelValidator : CommandValidator<ResetChannel>
{
    public ResetChannelValidator()
    {
        // Include merges the component's rules into this validator.
        base.Include(new Aggregates.Channels.Aggregate.Validators.Components.DeviceId<ResetChannel>());
    }
}
