/*
 * Validates an uploaded script. The body must be present and decompress to non-empty content, and
 * the hash of that content must equal the supplied Hash. The body may hold at most 1,048,576 (1024
 * × 1024) elements.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts.Validators.Components;

public class UploadScript<T> : ValidatorBase<T>
    where T: IUploadScript {
    public UploadScript() {
        // Stop halts at the first failing rule, so a null body is reported once and the rules that
        // decompress it are not run.
        ClassLevelCascadeMode = CascadeMode.Stop;
        
        RuleFor(item => item.Body)
            .NotNull().WithErrorCode($"{Name}_1")
            .WithMessage("No filename selected")
            .WithName("CustomScriptFileName");
        
        RuleFor(item => item.Body.UnCompressScript())
            .NotEmpty().WithErrorCode($"{Name}_2")
            .WithMessage("Selected file is empty.")
            .WithName("CustomScriptFileName");

        // The hash and length rules are added only for a non-null body.
        When(item => item.Body != null, () => {
            RuleFor(item => item)
                .Must(item => item.Body.UnCompressScript().CalculateScriptHash() == item.Hash)
                .WithMessage(item => $"Hash mismatch, has was: {item.Hash}")
                .WithName("CustomScriptFileName")
                .BuildWithError();

            // The limit applies to Body.Length before decompression, not to the decompressed
            // content.
            RuleFor(item => item.Body.Length)
                .LessThanOrEqualTo(1_048_576)
                .WithMessage(item => $"script length {item.Body.Length} exceeds 1M")
                .WithName("CustomScriptFileName")
                .BuildWithError();
        });
    }


}
