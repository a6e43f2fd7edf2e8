/*
 * Requires TypeName to be non-empty: null, empty and whitespace-only text fail, and no length cap
 * applies.
 */
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  public class TypeName<T> : ValidatorBase<T> where T : ITypeName
  {
    public TypeName()
    {
      RuleFor(item => item.TypeName).NotEmpty().BuildWithError();
    }
  }
}
