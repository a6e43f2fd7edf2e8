/*
 * Validates RemoveCell with the same CellTag rule as InsertCell, capping the tag at 255
 * characters; no other field of the command is checked by this validator.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class RemoveCellValidator : CommandValidator<RemoveCell>
    {
        public RemoveCellValidator()
        {
            Include(new CellTag<RemoveCell>());
        }
    }
}
