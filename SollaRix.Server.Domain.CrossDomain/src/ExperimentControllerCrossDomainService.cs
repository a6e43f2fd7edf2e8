/*
 * Resolves channel references for test cells by sending one GetChannelForTestCellQuery per tag
 * through the command executor. It also reads a controller's disk utilisation from the controller
 * manager's live state. The manager is obtained from the factory on each call rather than held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Experiments.Definition.Cross;

namespace SollaRix.Server.Domain.CrossDomain;

public class ExperimentControllerCrossDomainService : IExperimentControllerCrossDomainService
{
	private readonly ICommandExecutor _commandExecutor;
	private readonly Func<IControllerManager> _controllerManagerFactory;

	public ExperimentControllerCrossDomainService(ICommandExecutor commandExecutor, Func<IControllerManager> controllerManagerFactory)
	{
		_commandExecutor = commandExecutor;
		_controllerManagerFactory = controllerManagerFactory;
	}

	public async Task<IDictionary<string, ChannelReferenceDto>> LoadChannelsAsync(ExperimentTestCell[] testCells)
	{
		// Collecting the tags into a set means a tag shared by several test cells is queried only
		// once.
		return await LoadChannelsAsync(testCells.Select(i => i.Tag).ToHashSet()).ConfigureAwait(false);
	}

	public async Task<IDictionary<string, ChannelReferenceDto>> LoadChannelsAsync(ISet<string> testCellTags)
	{
		var result = new Dictionary<string, ChannelReferenceDto>();
		// Queries run one after another, each awaited before the next. Tags with no channel are
		// left out, so the dictionary may have fewer entries than there are tags.
		foreach (var testCell in testCellTags)
		{
			var channel = await _commandExecutor.ExecuteQueryAsync<GetChannelForTestCellQuery, Utils.Common.CQRS.SingleResult<ChannelReferenceDto>>(new GetChannelForTestCellQuery(testCell), CancellationToken.None).ConfigureAwait(false);
			if (channel.Result != null)
			{
				result[testCell] = channel.Result;
			}
		}

		return result;
	}

	public Task<double> GetUsedStorageInPercentAsync(Guid controllerId)
	{
		var controllerState = _controllerManagerFactory().GetControllerState(controllerId);
		if (controllerState == null)
		{
			throw new Exception($"Could not check used storage for {controllerId}. Missing state.");
		}

		// If any link in this chain is null, the result is null and the method throws. Otherwise
		// the value is returned synchronously, wrapped in a completed task.
		var percentage = controllerState.EmbeddedComputer?.Utilization?.HddUtilisation;
		if (percentage == null)
		{
			throw new Exception($"Could not check used storage for {controllerId}. Missing utilization.");
		}

		return Task.FromResult(percentage.Value);
	}
}
