/*
 * Requires TestCellStateEnum to be non-null; no other constraint is placed on its value here.
 */
using FluentValidation;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components
{
  using Contract;
  using Contract.Infrastructure.Commands;

  public class TestCellStateEnum<T> : ValidatorBase<T> where T : ITestCellStateEnum
  {
    public TestCellStateEnum()
    {
      RuleFor(item => item.TestCellStateEnum).NotNull().BuildWithError();
    }
  }
}
