/*
 * Validator component for IElectrode2Weight models; its constructor adds no rules of its own.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  public class Electrode2Weight<T> : ValidatorBase<T> where T : IElectrode2Weight
  {
    public Electrode2Weight()
    {
    }
  }
}
