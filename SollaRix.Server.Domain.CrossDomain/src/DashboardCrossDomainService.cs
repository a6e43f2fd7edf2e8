/*
 * Assembles dashboard views from the experiment, script, test cell and script execution
 * repositories plus host system statistics. GetDashBoardExperimentAsync opens and disposes its own
 * read transaction, while GetDashboardStatsAsync runs every repository query in the transaction
 * the caller passes in. The running counts are not stored anywhere; they are derived in memory
 * from the script executions that are still Waiting or InProgress. Host load is reduced to peak
 * values, so the dashboard shows the busiest drive and CPU rather than an average.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Controller.Dashboard.CrossDomain;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Measurements;
using SollaRix.Server.Domain.Scripts.Scripts;
using SollaRix.Server.Domain.Systems.Statistics;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain;

public class DashboardCrossDomainService : IDashboardCrossDomainService
{
	private readonly IExperimentRepository _experimentRepository;
	private readonly ITestCellRepository _testCellRepository;
	private readonly IScriptRepository _scriptRepository;
	private readonly IScriptExecutionRepository _scriptExecutionRepository;
	private readonly IStatisticsManager _statisticsManager;
	private readonly ITransactionFactory _transactionFactory;

	public DashboardCrossDomainService(IExperimentRepository experimentRepository, ITestCellRepository testCellRepository, IScriptRepository scriptRepository,
										IScriptExecutionRepository scriptExecutionRepository, IStatisticsManager statisticsManager, ITransactionFactory transactionFactory)
	{
		_experimentRepository = experimentRepository;
		_testCellRepository = testCellRepository;
		_scriptRepository = scriptRepository;
		_scriptExecutionRepository = scriptExecutionRepository;
		_statisticsManager = statisticsManager;
		_transactionFactory = transactionFactory;
	}

	/// <summary>
	/// Returns null when no experiment has the given id. If the experiment has no group with
	/// cellGroupId, or more than one, the Single call throws instead of returning null.
	/// </summary>
	public async Task<DashboardExperiment?> GetDashBoardExperimentAsync(Guid experimentId, Guid cellGroupId)
	{
		using SharedTransaction transaction = _transactionFactory.CreateRead();
		var experiment = await _experimentRepository.LoadAsync(experimentId, transaction).ConfigureAwait(false);
		if (experiment == null)
			return null;
		
		// The group lookup needs the loaded experiment, so it only runs after the null check
		// above.
		return new DashboardExperiment
		{
			ExperimentId = experiment.Id,
			ExperimentDescription = experiment.Description,
			CellGroupDescription = experiment.Groups.Single(g => g.Id == cellGroupId).Description
		};
	}

	public async Task<DashboardStatistics> GetDashboardStatsAsync(SharedTransaction transaction)
	{
		// Only experiments in the Open state are counted here, so this total is independent of
		// which experiments have running executions.
		var experimentCount = await _experimentRepository.CountByStateAsync(new[] { Domain.Experiments.Definition.Models.ExperimentState.Open }, "", transaction).ConfigureAwait(false);
		var scriptCount = await _scriptRepository.CountAllFromMasterDataAsync(null, transaction).ConfigureAwait(false);
		var testCellCount = await _testCellRepository.CountAllTestCellsAsync(null, transaction).ConfigureAwait(false);

		// Waiting executions count as running alongside InProgress ones, so queued work is
		// included in every Running* figure below.
		var runningScriptExecutions = await _scriptExecutionRepository.LoadAllByStateAsync(new[]
		{
			Domain.Common.Contract.ScriptExecutions.ScriptExecutionState.Waiting,
			Domain.Common.Contract.ScriptExecutions.ScriptExecutionState.InProgress
		}, transaction).ConfigureAwait(false);

		var runningScriptCount = runningScriptExecutions.Length;
		// An experiment with several active executions is counted once. For example, three
		// executions spread over two experiments give RunningScriptCount 3 and
		// RunningExperimentCount 2.
		var runningExperimentCount = runningScriptExecutions.DistinctBy(execution => execution.Experiment.ExperimentId).Count();

		// The distinct ids are kept as a list and returned, so RunningTestCellCount always equals
		// the number of ids sent.
		var runningTestCellIds = runningScriptExecutions
			.DistinctBy(execution => execution.TestCell.TestCellId)
			.Select(e => e.TestCell.TestCellId).ToList();
		var runningTestCellCount = runningTestCellIds.Count;
		var systemStats = _statisticsManager.GetStatistics();

		// Stays 0 when no drives are reported, because Max on an empty sequence would throw.
		// Otherwise the fullest drive wins, e.g. drives at 40 and 85 percent give 85.
		ushort diskUsagePercent = 0;
		if (systemStats.Drives.Length > 0)
		{
			diskUsagePercent = systemStats.Drives.Max(d => d.DiskUsagePercent);
		}

		// The same guard applies to CPUs. The busiest core is reported, not the average, so one
		// core at 90 and another at 10 gives 90.
		ushort cpuUsagePercent = 0;
		if (systemStats.CpuList.Length > 0)
		{
			cpuUsagePercent = systemStats.CpuList.Max(c => c.CpuUsagePercent);
		}

		return new DashboardStatistics
		{
			ExperimentCount = experimentCount,
			RunningExperimentCount = runningExperimentCount,
			ScriptCount = scriptCount,
			RunningScriptCount = runningScriptCount,
			TestCellCount = testCellCount,
			RunningTestCellCount = runningTestCellCount,
			RunningTestCellIds = runningTestCellIds,
			CpuUsagePercent = cpuUsagePercent,
			RamUsagePercent = systemStats.Ram.RamUsagePercent,
			DiskUsagePercent = diskUsagePercent,
		};
	}
}
