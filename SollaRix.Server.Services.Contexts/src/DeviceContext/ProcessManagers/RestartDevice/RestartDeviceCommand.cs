/*
 * Defines the restart-device command, which carries only base command data, and a validator whose
 * constructor adds no rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.RestartDevice;

public class RestartDevice : CommandBase
{    
	public RestartDevice()
	{        
	}
}

public class RestartDeviceValidator : CommandValidator<RestartDevice>
{
    public RestartDeviceValidator()
    {                     
    }
}
