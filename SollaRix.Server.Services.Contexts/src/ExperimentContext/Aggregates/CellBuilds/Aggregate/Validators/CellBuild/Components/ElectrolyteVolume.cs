/*
 * Requires ElectrolyteVolume to be non-null and strictly greater than zero, so 0 fails while 0.001
 * passes.
 */
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  public class ElectrolyteVolume<T> : ValidatorBase<T> where T : IElectrolyteVolume
  {
    public ElectrolyteVolume()
    {
      RuleFor(item => item.ElectrolyteVolume).NotNull().GreaterThan(decimal.Zero).BuildWithError();
    }
  }
}
