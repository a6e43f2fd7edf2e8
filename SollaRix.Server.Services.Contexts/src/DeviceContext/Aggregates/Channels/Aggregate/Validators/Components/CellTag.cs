/*
 * Reusable rule for commands exposing a CellTag: the tag may be empty but not longer than 255
 * characters, so a 256-character tag fails.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class CellTag<T> : ValidatorBase<T> where T : ICellTag
    {
        public CellTag()
        {
            RuleFor(item => item.CellTag).Length(0, 255).BuildWithError("tagTooLong");
        }
    }
}
