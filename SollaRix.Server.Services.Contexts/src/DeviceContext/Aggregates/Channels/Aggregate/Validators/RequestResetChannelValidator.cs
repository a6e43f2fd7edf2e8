/*
 * Validator for RequestResetChannel that declares no rules of its own, so no field of this command
 * is checked here; FinishResetChannelValidator is likewise empty.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class RequestResetChannelValidator : CommandValidator<RequestResetChannel>
    {
        public RequestResetChannelValidator()
        {
        }
    }
}
