/*
 * Reusable rules for commands exposing a CellId Guid: the value must not be Guid.Empty, and each
 * failing rule reports its own error key through BuildWithError.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class CellId<T> : ValidatorBase<T> where T : ICellId
    {
        public CellId()
        {
            RuleFor(item => item.CellId).NotNull().BuildWithError("cellIdShouldNotBeNull");
            RuleFor(item => item.CellId).NotEqual(Guid.Empty).BuildWithError("cellIdShouldNotBeEmptyGuid");
        }
    }
}
