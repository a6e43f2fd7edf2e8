/*
 * Validates a custom-script update: the hash and compressed body must be present, the decompressed
 * script must be non-empty, its recomputed hash must equal the sent hash, and the compressed body
 * may be at most 1048576 long. Rules run in the order declared.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

public class UpdateCustomScript<T> : ValidatorBase<T>
    where T : IUpdateCustomScript
{
    public UpdateCustomScript()
    {
        // Stopping at the first failed rule keeps the later rules from decompressing an empty
        // body.
        ClassLevelCascadeMode = CascadeMode.Stop;
        RuleFor(item => item.CustomScriptHash)
            .NotEmpty()
            .BuildWithError();
        RuleFor(item => item.CustomScriptBody)
            .NotEmpty()
            .BuildWithError();
        RuleFor(item => item.CustomScriptBody.UnCompressScript())
            .NotEmpty()
            .WithMessage("Script is empty.")
            .WithName("CustomScript")
            .BuildWithError();
        RuleFor(item => item)
            .Must(item =>
            {
                var script = item.CustomScriptBody.UnCompressScript();
                // The hash is taken over the decompressed script, not over the compressed body.
                var hash = script.CalculateScriptHash();
                return hash == item.CustomScriptHash;
            })
            .WithMessage(item => $"Hash mismatch, hash was: {item.CustomScriptHash}")
            .WithName("CustomScript")
            .BuildWithError();

        // The limit applies to the compressed body's length; 1048576 is 1024 × 1024.
        RuleFor(item => item.CustomScriptBody.Length)
            .LessThanOrEqualTo(1048576)
            .WithMessage(item => $"script length {item.CustomScriptBody.Length} exceeds 1M" )
            .WithName("CustomScript")
            .BuildWithError();
    }
}
