/*
 * Declares the validator for NotifyControllerUpdated commands; its constructor adds nothing beyond
 * what the CommandValidator base sets up.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Sagas.UpdateDevices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.UpdateDevices.Validators;

public class NotifyControllerUpdatedValidator : CommandValidator<NotifyControllerUpdated>
{
    public NotifyControllerUpdatedValidator() :base()
    {

    }
}
