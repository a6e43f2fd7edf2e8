/*
 * Validator component for IElectrode1Weight models; its constructor adds no rules of its own.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  public class Electrode1Weight<T> : ValidatorBase<T> where T : IElectrode1Weight
  {
    public Electrode1Weight()
    {
    }
  }
}
