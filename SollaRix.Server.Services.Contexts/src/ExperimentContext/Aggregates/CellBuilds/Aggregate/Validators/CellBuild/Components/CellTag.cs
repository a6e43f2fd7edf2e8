/*
 * Requires CellTag to be non-empty and 1 to 50 characters; as separate rules, an empty string
 * fails both.
 */
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  public class CellTag<T> : ValidatorBase<T> where T : ICellTag
  {
    public CellTag()
    {
      RuleFor(item => item.CellTag).NotEmpty().BuildWithError();
      RuleFor(item => item.CellTag).Length(1, 50).BuildWithError();
    }
  }
}
