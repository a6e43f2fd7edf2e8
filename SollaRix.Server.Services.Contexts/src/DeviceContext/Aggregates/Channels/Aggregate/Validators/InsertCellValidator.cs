/*
 * Validates InsertCell with only the CellTag rule, so a tag of up to 255 characters, including an
 * empty one, passes, and a 300-character tag is rejected as tagTooLong.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class InsertCellValidator : CommandValidator<InsertCell>
    {
        public InsertCellValidator()
        {
            Include(new CellTag<InsertCell>());
        }
    }
}
