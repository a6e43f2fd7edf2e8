/*
 * Declares the validator for DeleteUpperPlunger commands with an empty body, so it defines no
 * delete-specific rules and no included validator.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands;
using FluentValidation;
using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Aggregate.Validators
{
    [ComVisible(false)]
    public class DeleteUpperPlungerValidator : CommandValidator<DeleteUpperPlunger>
    {
    }
}
