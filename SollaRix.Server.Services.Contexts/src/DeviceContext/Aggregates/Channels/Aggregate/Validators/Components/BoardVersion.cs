/*
 * Reusable rules for commands exposing board and firmware version strings. All three must be
 * non-blank, and only FirmwareDate is also limited to 1 to 50 characters, so FirmwareVersion and
 * BoardVersion have no length cap.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public class BoardVersion<T> : ValidatorBase<T> where T : IBoardVersion
    {
        public BoardVersion()
        {
            RuleFor(item => item.FirmwareDate).NotEmpty().BuildWithError("firmwareDateShouldNotBeNull");
            RuleFor(item => item.FirmwareDate).Length(1, 50).BuildWithError("firmwareDateLength");
            RuleFor(item => item.FirmwareVersion).NotEmpty().BuildWithError("firmwareVersionShouldNotBeNull");
            RuleFor(item => item.BoardVersion).NotEmpty().BuildWithError("boardVersionShouldNotBeNull");
        }
    }
}
