/*
 * Requires ExperimentCellId to be present and not Guid.Empty; the rule chain is completed by
 * BuildWithError.
 */
using FluentValidation;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  using Contract;
   using Contract.Infrastructure.Commands;

  public class ExperimentCellId<T> : ValidatorBase<T> where T : IExperimentCellId
  {
    public ExperimentCellId()
    {
      RuleFor(item => item.ExperimentCellId).NotNull().NotEqual(Guid.Empty).BuildWithError();
    }
  }
}
