/*
 * Validator component for any ICellGroupId that reports a missing or default cell group id as an
 * error.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments.Validators.Components;

public class CellGroupId<T> : ValidatorBase<T>
    where T : ICellGroupId
{
    public CellGroupId()
    {
        RuleFor(item => item.CellGroupId).NotNull().BuildWithError();
        // NotEqual rejects the default Guid, which a null check alone would let through.
        RuleFor(item => item.CellGroupId).NotEqual(Guid.Empty).BuildWithError();
    }
}
