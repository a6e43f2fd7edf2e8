/*
 * Reusable rule set for any ITesterType command that requires Type to be non-null and reports a
 * failure as an error.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components
{
    public class DeviceType<T> : ValidatorBase<T> where T : ITesterType
    {
        public DeviceType()
        {
            RuleFor(item => item.Type).NotNull().BuildWithError();
        }
    }
}
