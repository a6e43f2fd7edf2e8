/*
 * Reports an error when CellGroupId is Guid.Empty, for any type that exposes it through
 * ICellGroupId.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

public class CellGroupId<T> : ValidatorBase<T>
    where T: ICellGroupId {
    public CellGroupId() {
        RuleFor(item => item.CellGroupId).NotEmpty().BuildWithError();
    }
}
