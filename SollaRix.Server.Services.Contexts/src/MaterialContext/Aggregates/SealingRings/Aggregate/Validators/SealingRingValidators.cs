/*
 * Declares the FluentValidation-based validators for the three sealing ring commands. Create and
 * change share one rule set, SealingRingValidator, built with a reader over SealingRing read
 * models, while delete has no rules of its own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.SealingRings;
using FluentValidation;
using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Aggregate.Validators;
[ComVisible(false)]
public class ChangeSealingRingValidator : CommandValidator<ChangeSealingRing>
{
    public ChangeSealingRingValidator(IReadModelReader<SealingRing> sealingRingReader)
    {
        Include(new SealingRingValidator<ChangeSealingRing>(sealingRingReader));
    }
}
[ComVisible(false)]
public class CreateSealingRingValidator : CommandValidator<CreateSealingRing>
{
    public CreateSealingRingValidator(IReadModelReader<SealingRing> sealingRingReader)
    {
        Include(new SealingRingValidator<CreateSealingRing>(sealingRingReader));
    }
}
[ComVisible(false)]
public class DeleteSealingRingValidator : CommandValidator<DeleteSealingRing>
{
    /// <summary>
    /// The empty constructor adds no rules, so a DeleteSealingRing command is checked only by
    /// whatever CommandValidator itself defines.
    /// </summary>
    public DeleteSealingRingValidator()
    {
    }
}
