/*
 * Checks, through a FluentValidation InlineValidator over a cell Guid, that the experiment
 * validation helper refuses a test cell another experiment is actively running. Each case builds
 * one execution state. It places the current experiment and a proxy of the cross-domain execution
 * service in the context's root data, under the type-name and interface-name keys, and compares
 * IsValid with the expected value. The proxy class answers only GetActiveExecutions, with the
 * executions given to With, and throws for any other member.
 */
using System.Reflection;
using FluentValidation;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using ExperimentModel = SollaRix.Server.Domain.Experiments.Definition.Models.Experiment;
using SollaRix.Server.Domain.Experiments.Definition.Validators;
using SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

namespace SollaRix.Server.Tests.Domain;

public class ExperimentValidationTests
{
    private static readonly Guid ThisExperiment = Guid.NewGuid();
    private static readonly Guid OtherExperiment = Guid.NewGuid();
    private static readonly Guid Cell = Guid.NewGuid();

    [Theory]
    // A cell running in another experiment is refused; running in this one, or finished, is not.
    [InlineData(true, ScriptExecutionState.Running, false)]
    [InlineData(false, ScriptExecutionState.Running, true)]
    [InlineData(true, ScriptExecutionState.Finished, true)]
    public async Task A_test_cell_actively_used_by_another_experiment_is_refused(bool inOtherExperiment, ScriptExecutionState state, bool valid)
    {
        // The execution is tied to Cell, and to the other or the current experiment depending on
        // inOtherExperiment. Only that experiment id and State vary between cases.
        var execution = new DataCollectorPublicState
        {
            Patch = new ScriptExecutionProgressPatchDto { StateDescription = "", CellTag = "C1", State = state, RuntimeState = [] },
            Info = new ScriptExecutionInfo(inOtherExperiment ? OtherExperiment : ThisExperiment, "E", Cell, "C1", 0, Guid.NewGuid()),
        };
        var validator = new InlineValidator<Guid>();
        // The rule is bound to the root value x, so the helper receives the cell Guid itself.
        validator.RuleFor(x => x).CustomAsync(ExperimentValidationHelper.PerformTestCellMustNotBeInOtherActiveExperimentsAsync);
        var context = new ValidationContext<Guid>(Cell);
        // Root context data is shared by the whole validation, so the async custom rule can read
        // the experiment and the service from it.
        context.RootContextData[typeof(ExperimentModel).Name] = new ExperimentModel { Id = ThisExperiment, Name = "E", Description = "", Groups = [] };
        context.RootContextData[nameof(IExperimentScriptExecutionCrossDomainService)] = ActiveExecutions.With(execution);

        var result = await validator.ValidateAsync(context);

        Assert.Equal(valid, result.IsValid);
    }

    /// <summary>Answers GetActiveExecutions only; the validation calls nothing else.</summary>
    public class ActiveExecutions : DispatchProxy
    {
        /// <summary>
        /// Per-proxy state, set by With straight after the proxy is created.
        /// </summary>
        private DataCollectorPublicState[] _executions = [];

        public static IExperimentScriptExecutionCrossDomainService With(params DataCollectorPublicState[] executions)
        {
            // DispatchProxy.Create returns an object that is both the interface and an
            // ActiveExecutions instance, which is why the cast through object reaches the private
            // field.
            var proxy = Create<IExperimentScriptExecutionCrossDomainService, ActiveExecutions>();
            ((ActiveExecutions)(object)proxy)._executions = executions;
            return proxy;
        }

        /// <summary>
        /// Matching is by name alone, ignoring overloads and arguments. Any other member throws
        /// NotSupportedException carrying its name.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
            targetMethod?.Name == nameof(IExperimentScriptExecutionCrossDomainService.GetActiveExecutions)
                ? _executions
                : throw new NotSupportedException(targetMethod?.Name);
    }
}
