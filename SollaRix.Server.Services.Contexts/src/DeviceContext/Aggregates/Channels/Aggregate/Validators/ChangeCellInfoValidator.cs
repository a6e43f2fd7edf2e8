/*
 * Validates a ChangeCellInfo command by merging the CellTag and EepromContent component rules. The
 * tag must be at most 255 characters, while the EepromContent rules come from that component.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class ChangeCellInfoValidator : CommandValidator<ChangeCellInfo>
    {
        public ChangeCellInfoValidator()
        {
            Include(new CellTag<ChangeCellInfo>());
            Include(new EepromContent<ChangeCellInfo>());
        }
    }
}
