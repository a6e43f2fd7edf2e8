/*
 * Validator for the Base64Picture of ChangeDevicePicture, with separate error codes: -1 when it is
 * null and -2 when it is empty.
 */
using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators
{
    public class ChangeDevicePictureValidator : CommandValidator<ChangeDevicePicture>
    {
        public ChangeDevicePictureValidator()
        {
            RuleFor(item => item.Base64Picture)
                .NotNull()
                .WithErrorCode(Name + "-1")
                .WithSeverity(Severity.Error);

            // NotEmpty also fails on null, whitespace-only and empty strings, so a null picture
            // can report both -1 and -2.
            RuleFor(item => item.Base64Picture)
                .NotEmpty()
                .WithErrorCode(Name + "-2")
                .WithSeverity(Severity.Error);
        }
    }
}
