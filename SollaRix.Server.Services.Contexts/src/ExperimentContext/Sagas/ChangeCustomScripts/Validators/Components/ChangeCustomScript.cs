/*
 * Checks the custom script carried by a command. The body and hash must be non-empty, and the body
 * must uncompress to a non-empty script. The hash computed from that uncompressed script must
 * equal the supplied hash, and the body may be at most 1048576 characters long.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ChangeCustomScripts.Validators.Components;

public class ChangeCustomScript<T> : ValidatorBase<T>
    where T : IChangeCustomScript
{
    public ChangeCustomScript()
    {
        // With Stop at class level, validation ends at the first failing rule. An empty body is
        // therefore reported before the later rules try to uncompress it.
        ClassLevelCascadeMode = CascadeMode.Stop;

        RuleFor(item => item.CustomScriptBody).NotEmpty().BuildWithError();

        RuleFor(item => item.CustomScriptHash).NotEmpty().BuildWithError();

        RuleFor(item => item.CustomScriptBody.UnCompressScript()).NotEmpty().WithMessage("Script is empty.")
            .WithName("CustomScript").BuildWithError();

        RuleFor(item => item).Must(item =>
                item.CustomScriptBody.UnCompressScript().CalculateScriptHash() == item.CustomScriptHash)
            .WithMessage(item => $"Hash mismatch, hash was: {item.CustomScriptHash}").WithName("CustomScript")
            .BuildWithError();

        // The limit applies to CustomScriptBody as sent, not to the uncompressed script.
        RuleFor(item => item.CustomScriptBody.Length).LessThanOrEqualTo(1048576)
            .WithMessage(item => $"script length {item.CustomScriptBody.Length} exceeds 1M")
            .WithName("CustomScript")
            .BuildWithError();
    }
}
