/*
 * Reports an error when ComposerId is Guid.Empty, for any type that exposes it through
 * IComposerId.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

public class ComposerId<T> : ValidatorBase<T>
    where T: IComposerId {
    public ComposerId() {
        RuleFor(item => item.ComposerId).NotEmpty().BuildWithError();
    }
}
