/*
 * Requires TestCellId to be present and not Guid.Empty; the rule chain is completed by
 * BuildWithError.
 */
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  public class TestCellId<T> : ValidatorBase<T> where T : ITestCellId
  {
    public TestCellId()
    {
      RuleFor(item => item.TestCellId).NotNull().NotEqual(Guid.Empty).BuildWithError();
    }
  }
}
