/*
 * Reorders charts inside a stored data view and sets axis display formats, each through a command
 * handler. Every handler validates its command with the shared validator collection and loads the
 * data view within the command's transaction. It then changes chart or axis fields in memory,
 * writes the whole data view back with the same transaction and records an entity update named
 * after the command. Both move handlers first make chart positions distinct, then work on a copy
 * of the charts sorted by position, exchanging Position values between neighbours rather than
 * moving array entries.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Measurements.Charts.Models;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using SollaRix.Server.Domain.Measurements.DataViews;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.Validators;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Domain.Measurements.Contract.Units;

namespace SollaRix.Server.Domain.Measurements.Charts
{
    /// <summary>
    /// Keeps no state between commands beyond the two injected collaborators.
    /// </summary>
    public class DataViewChartService
        : IDataViewChartService,
            ICommandHandler<MoveChartCommand>,
            ICommandHandler<MoveChartBelowCommand>,
            ICommandHandler<SetChartUnitFormatCommand>
    {
        private readonly IDataViewRepository _dataViewRepository;
        /// <summary>
        /// Runs against each command before the data view is loaded, with the command's transaction
        /// passed along as extra context.
        /// </summary>
        private readonly DataViewCommandValidatorCollection _dataViewCommandValidators;

        public DataViewChartService(IDataViewRepository dataViewRepository, DataViewCommandValidatorCollection dataViewCommandValidators)
        {
            _dataViewRepository = dataViewRepository;
            _dataViewCommandValidators = dataViewCommandValidators;
        }

        /// <summary>
        /// Shared loader for all three handlers; the result goes through ThrowNotFoundForIdIfNull
        /// with the requested id before any handler reads its charts.
        /// </summary>
        private async Task<DataView> LoadDataViewAsync(Guid dataViewId, SharedTransaction transaction)
        {
            var dataView = await _dataViewRepository.LoadAsync(dataViewId, transaction).ConfigureAwait(false);
            dataView.ThrowNotFoundForIdIfNull(dataViewId);

            return dataView;
        }

        /// <summary>
        /// Moves one chart a single step up or down by exchanging its position with its neighbour
        /// in position order. An unknown chart id, a move up from the first slot or a move down
        /// from the last leaves positions unchanged, yet the data view is still saved and the
        /// update recorded.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<MoveChartCommand> context)
        {
            var request = context.Command;
            var transaction = context.Transaction;

            // Validate command including custom validators
            await _dataViewCommandValidators.ValidateAsync(request, new List<object>() { transaction }, context.CancellationToken)
                .ConfigureAwait(false);

            var dataView = await LoadDataViewAsync(request.DataViewId, transaction).ConfigureAwait(false);

            // check if more than one chart has the same position
            // if so reset all positions base on ordering in list

            // check that more than one chart has the same position
            if (dataView.Charts.GroupBy(i => i.Position).Any(i => i.Count() > 1))
            {
                // reset all positions base on ordering in list
                for (var k = 0; k < dataView.Charts.Length; k++)
                {
                    // Example: positions 0, 0, 1 become 0, 1, 2 following array order, so each
                    // chart has its own slot before the swap below.
                    dataView.Charts[k].Position = k;
                }
            }

            // Index in this sorted copy is the chart's rank, while the swaps exchange the Position
            // values themselves, so gaps such as 0, 5, 9 are kept and only traded between charts.
            var charts = dataView.Charts.OrderBy(i => i.Position).ToArray();
            var movedChartIndex = charts.FindIndexOf(i => i.Id == request.ChartSettingsId);

            if (movedChartIndex >= 0)
            {
                // Example: A, B, C at positions 0, 1, 2; moving B up swaps with A, giving B 0 and
                // A 1.
                if (request.DirectionUp && movedChartIndex > 0)
                {
                    var upMovedChart = charts[movedChartIndex - 1];

                    (upMovedChart.Position, charts[movedChartIndex].Position) = (charts[movedChartIndex].Position, charts[movedChartIndex - 1].Position);
                }

                // Moving down needs a following chart, so the last chart stays where it is.
                if (!request.DirectionUp && movedChartIndex + 1 < charts.Length)
                {
                    var downMovedChart = charts[movedChartIndex];

                    (downMovedChart.Position, charts[movedChartIndex + 1].Position) = (charts[movedChartIndex + 1].Position, charts[movedChartIndex].Position);
                }
            }

            await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction).ConfigureAwait(false);

            context.Notifications.AddEntityUpdate("DataView", dataView.Id, nameof(MoveChartCommand));

            return CommandResult.Ok();
        }

        /// <summary>
        /// Places one chart directly below another by bubbling it one slot at a time past the
        /// charts between them. Equal indexes change nothing, and an unknown moved chart saves the
        /// data view unchanged.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<MoveChartBelowCommand> context)
        {
            var request = context.Command;
            var transaction = context.Transaction;

            // Validate command including custom validators
            await _dataViewCommandValidators.ValidateAsync(request, new List<object>() { transaction }, context.CancellationToken)
                .ConfigureAwait(false);

            var dataView = await LoadDataViewAsync(request.DataViewId, transaction).ConfigureAwait(false);

            var allCharts = dataView.Charts;

            // check if more than one chart has the same position
            // if so reset all positions base on ordering in list

            // check that more than one chart has the same position
            if (allCharts.GroupBy(i => i.Position).Any(i => i.Count() > 1))
            {
                // reset all positions base on ordering in list
                for (var k = 0; k < allCharts.Length; k++)
                {
                    allCharts[k].Position = k;
                }
            }

            // The two indexes found here stay fixed for the loops below, while this array is
            // re-sorted after each swap.
            var charts = dataView.Charts.OrderBy(i => i.Position).ToArray();

            var movedChartIndex = charts.FindIndexOf(i => i.Id == request.ChartSettingsId);
            var belowChartIndex = charts.FindIndexOf(i => i.Id == request.BelowChartSettingsId);

            // Unknown moved chart: save as is and return early, skipping both loops.
            if (movedChartIndex < 0)
            {
                await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction).ConfigureAwait(false);

                context.Notifications.AddEntityUpdate("DataView", dataView.Id, nameof(MoveChartBelowCommand));

                return CommandResult.Ok();
            }

            // Moving downwards: belowChartIndex - movedChartIndex swaps carry the chart past every
            // chart up to and including the target.
            if (movedChartIndex < belowChartIndex)
            {
                for (var i = 0; i < belowChartIndex - movedChartIndex; i++)
                {
                    var movedChart = charts[movedChartIndex + i];
                    var belowChart = charts[movedChartIndex + i + 1];

                    (movedChart.Position, belowChart.Position) = (belowChart.Position, movedChart.Position);

                    // Re-sorting puts the moved chart at movedChartIndex + i + 1, which the next
                    // iteration reads. Example: A, B, C, D at 0 to 3, move A below C: the first
                    // swap gives B, A, C, D, the second gives B, C, A, D.
                    charts = dataView.Charts.OrderBy(cs => cs.Position).ToArray();
                }
            }

            // Moving upwards: movedChartIndex - belowChartIndex - 1 swaps stop the chart right
            // after the target. If the target id is not found, belowChartIndex is -1, so the chart
            // climbs to the top.
            if (movedChartIndex > belowChartIndex)
            {
                if (movedChartIndex != belowChartIndex) // if equalss is same position
                {
                    for (var i = 0; i < movedChartIndex - belowChartIndex - 1; i++)
                    {
                        var movedChart = charts[movedChartIndex - i];
                        var belowChart = charts[movedChartIndex - i - 1];

                        (movedChart.Position, belowChart.Position) = (belowChart.Position, movedChart.Position);

                        // Example: A, B, C, D, move D below A: the swaps give A, B, D, C and then
                        // A, D, B, C.
                        charts = dataView.Charts.OrderBy(cs => cs.Position).ToArray();
                    }
                }
            }

            await _dataViewRepository.CreateOrUpdateAsync(dataView, transaction).ConfigureAwait(false);

            context.Notifications.AddEntityUpdate("DataView", dataView.Id, nameof(MoveChartBelowCommand));

            return CommandResult.Ok();
        }

        /// <summary>
        /// Sets the display format of matching axes on one chart or, when ChartId is null, on every
        /// chart of the data view. An axis matches when its unit and the requested unit give the
        /// same UnitNormalizer result and its data type equals the requested one; axes on the other
        /// side are left alone.
        /// </summary>
        public async Task<ICommandResult> HandleAsync(CommandContext<SetChartUnitFormatCommand> context)
        {
            var request = context.Command;
            var transaction = context.Transaction;

            // Validate command including custom validators
            await _dataViewCommandValidators.ValidateAsync(request, new List<object>() { transaction }, context.CancellationToken)
                .ConfigureAwait(false);

            var execution = await LoadDataViewAsync(request.DataViewId, transaction).ConfigureAwait(false);

            foreach (var chart in execution.Charts.Where(c => request.ChartId == null || request.ChartId == c.Id))
            {
                if (request.IsXAxis)
                {
                    // Both units go through the normalizer, so spellings it maps to the same name
                    // count as equal.
                    foreach (var axis in chart.XAxes.Where(i => UnitNormalizer.ToNormalizeUnitName(i.Unit) == UnitNormalizer.ToNormalizeUnitName(request.Unit) && i.DataType == request.DataType))
                    {
                        axis.Format = request.Format;
                    }
                }
                else
                {
                    foreach (var axis in chart.YAxes.Where(i => UnitNormalizer.ToNormalizeUnitName(i.Unit) == UnitNormalizer.ToNormalizeUnitName(request.Unit) && i.DataType == request.DataType))
                    {
                        axis.Format = request.Format;
                    }
                }
            }

            // Saved whether or not any axis matched.
            await _dataViewRepository.CreateOrUpdateAsync(execution, transaction).ConfigureAwait(false);

            context.Notifications.AddEntityUpdate("DataView", execution.Id, nameof(SetChartUnitFormatCommand));

            return CommandResult.Ok();
        }
    }
}
