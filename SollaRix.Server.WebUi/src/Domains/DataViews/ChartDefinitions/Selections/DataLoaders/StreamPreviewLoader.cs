/*
 * Builds a short preview of a script execution's output file for one chart formula: the first
 * three and the last three record lines, each reduced to the formula's value. LoadPreviewAsync
 * runs two one-shot stream requests, head first and then tail, and BuildLines joins them. The two
 * parts are merged when they overlap; otherwise an ellipsis marker separates them. Any failure is
 * logged and the preview is left empty, so callers never see an exception.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.WebUi.Backend;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Utils.Common.Results;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections.DataLoaders;

internal sealed class StreamPreviewLoader
{
	private readonly GenericApi _api;
	private readonly ILogger _logger;

	private const int HeadCount = 3;
	private const int TailCount = 3;

	public StreamPreviewLoader(GenericApi api, ILogger logger)
	{
		_api = api;
		_logger = logger;
	}

	/// <summary>
	/// Every label contributes its field, and the single formula travels as the only
	/// transformation. Its identifier is later used to pick the displayed value from each returned
	/// line.
	/// </summary>
	public async Task<StreamPreviewLine[]> LoadPreviewAsync(Guid scriptExecutionId, string fileName, ChartSeriesLabelDto[] labels, ChartSeriesFormulaFieldDto transformation)
	{
		var fields = labels.Select(l => l.Field).ToArray();
		var transformations = new[] { new StreamTransformation(transformation.Identifier, transformation.Formula, transformation.Unit) };
		try
		{
			var (head, tail) = await LoadAsync(scriptExecutionId, fileName, fields, transformations).ConfigureAwait(false);
			return BuildLines(head, tail, transformation);
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Stream error in preview");
			return Array.Empty<StreamPreviewLine>();
		}
	}

	/// <summary>
	/// The head and tail requests run one after the other, not in parallel. Neither can be
	/// cancelled, because CancellationToken.None is passed.
	/// </summary>
	private async Task<(ScriptExecutionOutputLineDto[] Head, ScriptExecutionOutputLineDto[] Tail)> LoadAsync(Guid scriptExecutionId, string fileName, string[] fields, StreamTransformation[] transformations)
	{
		var head = await ExecuteStreamOnceAsync(new StreamRequest
		{
			ScriptExecutionId = scriptExecutionId,
			FileName = fileName,
			FromLineNumber = 0,
			// With no start the server begins MaxLines back from the end: the head starts at the first line.
			MaxLines = long.MaxValue,
			Fields = fields,
			Transformations = transformations,
		}, HeadCount, CancellationToken.None).ConfigureAwait(false);

		var tail = await ExecuteStreamOnceAsync(new StreamRequest
		{
			ScriptExecutionId = scriptExecutionId,
			FileName = fileName,
			FromLineNumber = -TailCount,
			Fields = fields,
			Transformations = transformations,
		}, TailCount, CancellationToken.None).ConfigureAwait(false);

		return (head, tail);
	}

	/// <summary>
	/// Turns the push-based stream into one awaited array through a TaskCompletionSource. Only the
	/// first TrySet call takes effect, so later batches or a late completion cannot change the
	/// result. Disposing the subscription on return unsubscribes from the stream.
	/// </summary>
	private async Task<ScriptExecutionOutputLineDto[]> ExecuteStreamOnceAsync(StreamRequest request, int maxRecords, CancellationToken cancellationToken)
	{
		var taskCompletionSource = new TaskCompletionSource<ScriptExecutionOutputLineDto[]>();

		await using var cancellationTokenRegistration = cancellationToken.Register(() => taskCompletionSource.TrySetCanceled(cancellationToken));

		var collected = new List<ScriptExecutionOutputLineDto>();
		using var subscription = _api.Stream(request)
			.Subscribe(
				result =>
				{
					// An error result does not fail the preview; it ends the stream with whatever
					// was collected so far.
					if (result.HasError)
					{
						taskCompletionSource.TrySetResult(collected.Take(maxRecords).ToArray());
						return;
					}
					var values = result.Value ?? Array.Empty<ScriptExecutionOutputLineDto>();
					// Control values and non-record lines are dropped and never count toward
					// maxRecords.
					var records = values.Where(p => !p.IsControlValue() && p.IsRecord).ToArray();
					collected.AddRange(records);
					// The result completes on a data-loaded marker, on a non-empty batch with no
					// records once some were already collected, or once enough records have
					// arrived. Take trims any overshoot, for example a five-record batch for a
					// limit of three.
					if (values.Any(p => p.IsDataLoaded() == true)
						|| (records.Length == 0 && values.Length != 0 && collected.Count > 0)
						|| collected.Count >= maxRecords)
					{
						taskCompletionSource.TrySetResult(collected.Take(maxRecords).ToArray());
					}
				},
				ex => taskCompletionSource.TrySetException(ex),
				() => taskCompletionSource.TrySetResult(collected.Take(maxRecords).ToArray()));

		try
		{
			return await taskCompletionSource.Task.ConfigureAwait(false);
		}
		catch (OperationCanceledException)
		{
			return [];
		}
	}

	private static StreamPreviewLine[] BuildLines(ScriptExecutionOutputLineDto[] head, ScriptExecutionOutputLineDto[] tail, ChartSeriesFormulaFieldDto transformation)
	{
		if (head.Length == 0 && tail.Length == 0)
		{
			return Array.Empty<StreamPreviewLine>();
		}

		var lines = new List<StreamPreviewLine>();

		if (head.Length > 0 && tail.Length > 0 && head[^1].LineNumber >= tail[0].LineNumber)
		{
			// File fits within head+tail range – show as a single continuous list without ellipsis
			foreach (var r in head.Concat(tail).DistinctBy(r => r.LineNumber).OrderBy(r => r.LineNumber))
			{
				lines.Add(ToLine(r, transformation));
			}
		}
		else
		{
			foreach (var r in head)
			{
				lines.Add(ToLine(r, transformation));
			}
			// The ellipsis appears only before a non-empty tail. An empty head with a tail yields
			// the ellipsis first.
			if (tail.Length > 0)
			{
				lines.Add(StreamPreviewLine.Ellipsis);
				foreach (var r in tail)
				{
					lines.Add(ToLine(r, transformation));
				}
			}
		}

		return lines.ToArray();
	}

	private static StreamPreviewLine ToLine(ScriptExecutionOutputLineDto point, ChartSeriesFormulaFieldDto transformation)
	{
		// A missing identifier or a null value is shown as "-".
		var value = point.Values.GetValueOrDefault(transformation.Identifier) ?? "-";
		return new StreamPreviewLine(false, point.LineNumber, new[] { value });
	}
}
