/*
 * Validates a ChangeBoardInfo command by merging two component validators, so the command's board
 * id is checked by the BoardId rules and its board and firmware version fields by the BoardVersion
 * rules.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators
{
    public class ChangeBoardInfoValidator : CommandValidator<ChangeBoardInfo>
    {
        public ChangeBoardInfoValidator()
        {
            Include(new BoardId<ChangeBoardInfo>());
            Include(new BoardVersion<ChangeBoardInfo>());
        }
    }
}
