/*
 * Reusable rules for commands exposing a BoardId: it must be non-blank and 1 to 50 characters
 * long. An empty string fails both rules.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class BoardId<T> : ValidatorBase<T> where T : IBoardId
    {
        public BoardId()
        {
            RuleFor(item => item.BoardId).NotEmpty().BuildWithError("boardIdEmpty");
            RuleFor(item => item.BoardId).Length(1, 50).BuildWithError("boardIdLength");
        }
    }
}
