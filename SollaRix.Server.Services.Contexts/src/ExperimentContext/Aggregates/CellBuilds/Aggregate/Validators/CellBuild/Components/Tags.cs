/*
 * Requires Tags to be non-null and at most 50 characters; an empty string passes, because the
 * minimum length is 0.
 */
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  public class Tags<T> : ValidatorBase<T> where T : ITags
  {
    public Tags()
    {
      RuleFor(item => item.Tags).NotNull().BuildWithError();
      RuleFor(item => item.Tags).Length(0, 50).BuildWithError();
    }
  }
}
