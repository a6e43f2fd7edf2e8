/*
 * Requires ExperimentId to be present and not Guid.Empty; the rule chain is completed by
 * BuildWithError.
 */
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  public class ExperimentId<T> : ValidatorBase<T> where T : IExperimentId
  {
    public ExperimentId()
    {
      RuleFor(item => item.ExperimentId).NotNull().NotEqual(Guid.Empty).BuildWithError();
    }
  }
}
