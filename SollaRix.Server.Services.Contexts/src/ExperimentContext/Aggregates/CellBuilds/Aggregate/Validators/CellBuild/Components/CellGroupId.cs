/*
 * Validator component that requires CellGroupId to be non-null and different from Guid.Empty, with
 * the rule completed by BuildWithError.
 */
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  public class CellGroupId<T> : ValidatorBase<T> where T : ICellGroupId
  {
    public CellGroupId()
    {
      RuleFor(item => item.CellGroupId).NotNull().NotEqual(Guid.Empty)
        .BuildWithError();
    }
  }
}
