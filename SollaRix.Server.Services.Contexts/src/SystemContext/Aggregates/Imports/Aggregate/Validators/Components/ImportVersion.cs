/*
 * Reusable rule for any IImportVersion command that fails when the System.Version constructor
 * cannot parse Version. For example, "1.2.3" passes, while null or "" fails because the
 * constructor throws.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators.Components;
public class ImportVersion<T> : ValidatorBase<T>
    where T : IImportVersion
{
    public ImportVersion()
    {
        // The cast reaches the interface member, so the rule works for any T that implements
        // IImportVersion.
        RuleFor(item => ((IImportVersion)item).Version)
            .Must(item =>
            {
                try
                {
#pragma warning disable CA1806 // Do not ignore method results
                    // The parsed object is discarded; only whether the constructor throws matters.
                    new Version(item);

                    return true;
                }
#pragma warning restore CA1806 // Do not ignore method results
                catch (Exception)
                {
                    // Any exception counts as invalid, including a null argument and a number
                    // overflowing int.
                    return false;
                }
            })
            .BuildWithError();
    }
}
