/*
 * When a script changes, this rebuilds the executable Lua form for each unfinished execution of
 * that script in the script's experiment and cell group, and hands it to an execution service to
 * replace the running copy. Methods that reach the execution service take a new
 * IScriptExecutionService from the factory on each call. The update path passes the caller's
 * SharedTransaction to both the repositories and the service. Listing and default-data-view
 * lookups only read, and live updates go to the service without a transaction.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Measurements.Extensions;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Domain.Scripts.ComposerContents;
using SollaRix.Server.Domain.Scripts.Scripts;
using SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;
using SollaRix.Server.Domain.Scripts.Scripts.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain;

public class ScriptScriptExecutionCrossDomainService : IScriptScriptExecutionCrossDomainService
{
    private readonly Func<IScriptExecutionService> _scriptExecutionFactory;
    private readonly IComposerBaseScriptRepository _baseScriptRepository;
    private readonly IScriptExecutionRepository _scriptExecutionRepository;
    private readonly IScriptExecutionTestCellRepository _scriptExecutionTestCellRepository;

    public ScriptScriptExecutionCrossDomainService(
        Func<IScriptExecutionService> scriptExecutionFactory,
        IComposerBaseScriptRepository baseScriptRepository,
        IScriptExecutionRepository scriptExecutionRepository,
        IScriptExecutionTestCellRepository scriptExecutionTestCellRepository
    )
    {
        _scriptExecutionFactory = scriptExecutionFactory;
        _baseScriptRepository = baseScriptRepository;
        _scriptExecutionRepository = scriptExecutionRepository;
        _scriptExecutionTestCellRepository = scriptExecutionTestCellRepository;
    }

    /// <summary>
    /// Loads the base source, all executions of the target experiment and their test cells before
    /// the loop. Each matching execution then gets a freshly converted script.
    /// </summary>
    public async Task UpdateScriptIfNecessaryAsync(Script script, SharedTransaction transaction)
    {
        var scriptExecutionService = _scriptExecutionFactory.Invoke();
        var sourceCode = await _baseScriptRepository.LoadAsync(transaction).ConfigureAwait(false);
        // The null-forgiving operator assumes the script targets an experiment; if
        // AsExperimentTarget returns null, reading target.ExperimentId below throws
        // NullReferenceException.
        var target = script.Target.AsExperimentTarget()!;
        var scriptExecutions = (await _scriptExecutionRepository.LoadAllByExperimentIdsAsync(new[] { target.ExperimentId }, transaction).ConfigureAwait(false)).ToArray();
        // Test cells for every loaded execution are fetched in one call, so the loop can look them
        // up in memory instead of querying once per execution.
        var executableTestCells =
            (await _scriptExecutionTestCellRepository.LoadAllAsync(scriptExecutions.Select(i => i.Id).ToArray(),
                transaction).ConfigureAwait(false)).ToArray();


        // Only executions in the same experiment and cell group that are not finished and run this
        // script are updated. Finished executions are never touched.
        foreach (var executable in scriptExecutions.Where(i =>
                     i.Experiment.ExperimentId == target.ExperimentId &&
                     i.Experiment.ExperimentCellGroupId == target.ExperimentCellGroupId &&
                     !i.State.IsFinished() &&
                     i.Script.ScriptId == script.Id))
        {
            // The weight section of the generated Lua takes the composition fields of the test
            // cell whose Id equals the execution Id. First throws InvalidOperationException if no
            // such test cell was loaded.
            var convertedToLuaContent =
                ScriptConversionHelper.ConvertToLua(sourceCode, script.Content)
                                      .ReplaceWeightSection(
                                          executableTestCells.First(i => i.Id == executable.Id).Composition.Fields);

            ScriptExecutionScriptStartTemperature? executionStartTemperature = null;

            // The start temperature is copied only when the target defines one; otherwise the
            // execution script carries null.
            if (target.StartTemperature is not null)
            {
                executionStartTemperature = new ScriptExecutionScriptStartTemperature
                {
                    Temperature = target.StartTemperature.Temperature,
                    WaitInMinutes = target.StartTemperature.WaitInMinutes
                };
            }

            // The cast with as yields null when the content is not ComposerScriptContent. Each
            // execution gets its own new Guid, so no two updated executions share a script record
            // id.
            var scriptExecution = new ScriptExecutionScript(script.Content.ToType(), script.Id, script.Version,
                script.Name, script.Description, target.Position, target.TemplateTarget, executionStartTemperature,
                script.Content as ComposerScriptContent, new LuaScriptContent(convertedToLuaContent))
            {
                Id = Guid.NewGuid()
            };

            await scriptExecutionService.UpdateScriptInExecutionAsync(executable.Id, script.Target.AsExperimentTarget()!, scriptExecution, transaction)
                                        .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Unlike the update path, this keeps finished executions and reports their state through
    /// IsFinishedInAnyWay. It filters by cell group and script after loading all executions of the
    /// experiment.
    /// </summary>
    public async Task<ScriptScriptExecution[]> ListScriptExecutionsForAsync(Guid experimentId,
            Guid experimentCellGroupId, Guid scriptId, SharedTransaction transaction)
    {
        return (await _scriptExecutionRepository.LoadAllByExperimentIdsAsync(new[] { experimentId }, transaction).ConfigureAwait(false))
               .ToArray()
               .Where(i => i.Experiment.ExperimentCellGroupId == experimentCellGroupId && i.Script.ScriptId == scriptId)
               .Select(i => new ScriptScriptExecution
               {
                   ScriptExecutionId = i.Id,
                   ExperimentId = i.Experiment.ExperimentId,
                   ExperimentInitialName = i.Experiment.ExperimentName,
                   ExperimentCellGroupId = i.Experiment.ExperimentCellGroupId,
                   ExperimentCellGroupInitialName = i.Experiment.ExperimentCellGroupName,
                   ScriptId = i.Script.ScriptId,
                   ScriptName = i.Script.ScriptName,
                   TestCellId = i.TestCell.TestCellId,
                   TestCellTag = i.TestCell.CellTag,
                   IsFinishedInAnyWay = i.State.IsFinished()
               })
               .ToArray();
    }

    /// <summary>
    /// Returns the service's task directly without awaiting it, so any exception surfaces when the
    /// caller awaits.
    /// </summary>
    public Task<Guid?> GetDefaultDataViewAsync(Guid experimentId, Guid sourceScriptId,
        SharedTransaction transaction)
    {
        return _scriptExecutionFactory.Invoke().GetDefaultDataViewAsync(experimentId, sourceScriptId, transaction);
    }

    /// <summary>
    /// Passes only experiment, cell group and script id to the service. No content conversion or
    /// transaction happens here.
    /// </summary>
    public async Task LiveUpdateScriptAsync(Script script)
    {
        var target = script.Target.AsExperimentTarget()!;

        await _scriptExecutionFactory.Invoke().LiveUpdateScriptInExecutionsAsync(target.ExperimentId,
            target.ExperimentCellGroupId, script.Id).ConfigureAwait(false);
    }
}
