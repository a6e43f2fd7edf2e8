/*
 * Validator component for any IUploadScript. It first checks that Body is present. Only when it is
 * does it check the hash of the uncompressed body against Hash and cap the body length. Every
 * failure is reported under the name CustomScriptFileName.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators.Components
{
    public class UploadScript<T> : ValidatorBase<T>
        where T : IUploadScript
    {
        public UploadScript()
        {
            // A null Body is reported only by this rule, with code Name + "_1".
            RuleFor(item => item.Body)
                .NotNull()
                .WithErrorCode(this.Name + "_1")
                .WithName("CustomScriptFileName")
                .BuildWithError();


            // The guard keeps the null-forgiving Body! accesses below from running on a null Body.
            When(item => item.Body != null, () =>
            {
                // Uncompresses Body, hashes the result and requires an exact match with the
                // supplied Hash.
                RuleFor(item => item)
                    .Must(item => (item.Body!.UnCompressScript()).CalculateScriptHash() == item.Hash)
                    .WithMessage(item => $"Hash mismatch, has was: {item.Hash}")
                    .WithName("CustomScriptFileName")
                    .BuildWithError();
                    

                // The limit is 1,048,576 (1024 × 1024) entries of Body.
                RuleFor(item => item.Body!.Length)
                    .LessThanOrEqualTo(1_048_576)
                    .WithMessage(item => $"script length {item.Body!.Length} exceeds 1M" )
                    .WithName("CustomScriptFileName")
                    .BuildWithError();
            });
                
        }
    }
}
