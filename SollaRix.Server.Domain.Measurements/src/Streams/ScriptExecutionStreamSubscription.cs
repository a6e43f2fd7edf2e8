/*
 * Prepares script output lines for one client stream and queues them as batches on an unbounded
 * channel with a single reader. SendToClientAsync drops lines already sent, tracks the highest
 * line number before and after filtering, applies range filters, marks gaps with
 * _SeriesBreakBefore, trims values to the requested fields, runs optional Lua transformations,
 * then writes the batch. Control lines carry LineNumber long.MaxValue and pass deduplication and
 * filtering; the Create helpers build them for beginning of data, data loaded, live state and end
 * of stream. A change in live state is sent as a further control line through a nested
 * SendToClientAsync call.
 */
using System.Text.Json.Serialization;
using System.Threading.Channels;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Domain.Scripts.LuaScripts.Postprocessors;
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.Streams;

public record ScriptExecutionStreamSubscription
{
    private readonly ILogger<ScriptExecutionStreamSubscription> _logger;

    /// <summary>
    /// Configured for several writers and one reader; being unbounded, WriteAsync never has to wait
    /// for space.
    /// </summary>
    private readonly Channel<ScriptExecutionOutputLineDto[]> _channel = Channel.CreateUnbounded<ScriptExecutionOutputLineDto[]>(new UnboundedChannelOptions { SingleWriter = false, SingleReader = true});

    [JsonIgnore]
    public ChannelReader<ScriptExecutionOutputLineDto[]> ChannelReader => _channel.Reader;
    public bool FinishedLoadingDataFromDatabase { get; set; }
    /// <summary>
    /// Outer list is OR and inner list is AND: a data line passes when every filter of at least one
    /// inner list matches it.
    /// </summary>
    public List<List<ScriptExecutionStreamSubscriptionFilter>> Filters = new();
    
    private bool _isLive;
    private bool _dataLoaded;
    private bool _variablesInitialized;
    public bool VariablesInitialized => _variablesInitialized;
    
    // Variables for data state handling
    private long? _maxLineNumberWithoutFilter = null;
    /// <summary>
    /// Highest data line number that survived filtering; live state compares it with the unfiltered
    /// maximum above.
    /// </summary>
    private long? _maxLineNumberWithFilter = null;
    
    
    /// <summary>
    /// Keeps track of where the data stream should start from.
    /// Used if Canceled is set to true.
    /// </summary>
    public long? CurrentFromPosition { get; set; }
    
    /// <summary>
    /// True if a new stream has to be created because something changed. E.g. because the selected fields changed
    /// </summary>
    public bool Canceled { get; set; }
    
    /// <summary>
    /// The original query. Store so we can compare changes when we want to update subscriptions.
    /// </summary>
    public StreamRequest Query { get; init; }

    
    
    /// <summary>
    /// Highest record line sent so far; its number is the threshold for dropping repeated lines and
    /// the starting point for gap detection.
    /// </summary>
    private ScriptExecutionOutputLineDto? _lastRecordedLineSent = null;
    
    /// <summary>
    /// Null when the query has no transformations; every use is null-conditional.
    /// </summary>
    private readonly LuaStreamPostprocessor? _lua;

    public ScriptExecutionStreamSubscription(
        StreamRequest query,
        LuaStreamPostprocessorOptions options,
        ILogger<ScriptExecutionStreamSubscription> logger)
    {
        _logger = logger;
        Query = query;
        RelevantFields = query.Fields;
        // Filter field names are appended so the Lua postprocessor also sees them; RelevantFields
        // stays null when the query selects no fields.
        if (RelevantFields != null && (query.Filters?.Any() ?? false))
        {
            RelevantFields = RelevantFields.Concat(query.Filters.Select(i => i.FieldName)).ToArray();
        }

        if (query.Transformations?.Any() ?? false)
        {
            _lua = new LuaStreamPostprocessor(query.Transformations.Select(t => new LuaStreamPostprocessorTransformation(
                t.Identifier,
                t.LuaCode,
                t.Unit)).ToArray(), RelevantFields ?? [], options, logger);
        }
    }

    public void UpdateLuaVariables(Dictionary<string, string> inputVars, Dictionary<string, string> outputVars)
    {
        _lua?.UpdateVariables(inputVars, outputVars);
        // Set even when there is no Lua postprocessor.
        _variablesInitialized = true;
    }

    public async Task SendToClientAsync(params ScriptExecutionOutputLineDto[] lines)
    {
        // If some lines have already been sent, filter them out. Useful if stream is cancelled to fetch new lines from db
        if (lines.Any(i => i.LineNumber <= GetLastSendRecordLineNumber()))
        {
            // Control lines are always kept. Example: last sent record 10, batch 9, 10, 11 keeps
            // only 11.
            lines = lines.Where(i => i.LineNumber > GetLastSendRecordLineNumber() || i.LineNumber == long.MaxValue)
                .ToArray();
        }

        // Control lines are excluded; a batch holding only control lines falls back to the current
        // maximum, so the value is unchanged.
        var maxLineNumber = lines.Where(i => i.LineNumber != long.MaxValue).Max(i => (long?)i.LineNumber) ?? _maxLineNumberWithoutFilter;
        if (_maxLineNumberWithoutFilter == null || maxLineNumber > _maxLineNumberWithoutFilter)
        {
            _maxLineNumberWithoutFilter = maxLineNumber;
        }
        if (ShouldFilter())
        {
            lines = FilterDataStream(lines).ToArray();
        }
        
        var maxLineNumberFiltered = lines.Where(i => i.LineNumber != long.MaxValue).Max(i => (long?)i.LineNumber);
        // When no data line survives filtering, maxLineNumberFiltered is null, the comparison is
        // false and a non-null maximum is kept.
        if (maxLineNumberFiltered > _maxLineNumberWithFilter || _maxLineNumberWithFilter == null)
        {
            _maxLineNumberWithFilter = maxLineNumberFiltered;
        }

        // Runs before _lastRecordedLineSent is updated, so gaps are measured against the previous
        // batch.
        lines = AddBreaks(lines);
        // Takes the highest-numbered record line in this batch, or keeps the previous one if there
        // is none.
        _lastRecordedLineSent = lines.OfType<ScriptExecutionOutputLineDto?>().Where(i => i is { LineNumber: < long.MaxValue, IsRecord: true }).OrderBy(i => i?.LineNumber ?? -1).LastOrDefault() ?? _lastRecordedLineSent;
        var changedLiveState = CalculateChangedLiveState();
        // With nothing left to send, only a live-state change is sent.
        if (lines.Length == 0)
        {
            if (changedLiveState != null)
            {
                // The nested call sees _isLive already updated, so its own
                // CalculateChangedLiveState returns null and the call does not repeat.
                await SendLiveDataToClientAsync((bool)changedLiveState).ConfigureAwait(false);
            }
            return;
        }
        
        
        if(Query.Fields != null)
        {
            var selectedFields = lines.Select(line =>
            {
                // Replaces each line's values in place, keeping requested fields and
                // underscore-prefixed control keys; filter-only fields are dropped here, after
                // filtering has already used them.
                line.Values = line.Values.Subset(k => Query.Fields.Contains(k) || k.StartsWith("_"));
                return line;
            }).ToArray();
            foreach (var line in selectedFields)
            {
                // Lines with no values, such as the end-of-stream line, skip Lua processing.
                if (line.Values.Any())
                {
                    _lua?.Process(line.Values);
                }
            }
            // Each batch is written as one channel item.
            await _channel.Writer.WriteAsync(selectedFields).ConfigureAwait(false);
        }
        else
        {
            foreach (var line in lines)
            {
                if (line.Values.Any())
                {
                    _lua?.Process(line.Values);
                }
            }
            await _channel.Writer.WriteAsync(lines).ConfigureAwait(false);
        }
        if (changedLiveState != null)
        {
            await SendLiveDataToClientAsync((bool)changedLiveState).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Checks if this stream is living on live data
    /// </summary>
    private bool? CalculateChangedLiveState()
    {
        // Live means loading has finished and the newest line seen also passed the filters.
        // Example: unfiltered 42 and filtered 42 gives true; filtered 40 gives false. Null is
        // returned when the state would not change.
        if (_dataLoaded && _maxLineNumberWithoutFilter > 0 && _maxLineNumberWithFilter > 0 &&
            _maxLineNumberWithoutFilter == _maxLineNumberWithFilter)
        {
            if(_isLive) return null;
            return true;
        }
        else
        {
            if(_isLive == false) return null;
            return false;
        }
    }
    
    /// <summary>
    /// Even if a line has already been sent, it needs to be resent if it's state has changed
    /// </summary>
    private long GetLastSendRecordLineNumber()
    {
        return _lastRecordedLineSent?.LineNumber ?? -1;
    }
    
    /// <summary>
    /// Adds the _SeriesBreakBefore value to a line if a line has been missed
    /// </summary>
    private ScriptExecutionOutputLineDto[] AddBreaks(ScriptExecutionOutputLineDto[] lines)
    {
        bool brake = false;
        // Quick pass: if every line number equals the last recorded number plus its index, the
        // array is returned unchanged; otherwise the marking pass below runs.
        for (var index = 0; index < lines.Length; index++)
        {
            var line = lines[index];
            if (line.LineNumber != (_lastRecordedLineSent?.LineNumber ?? -1) + index)
            {
                brake = true;
                break;
            }
        }
        if(!brake) return lines;
        
        var list = new List<ScriptExecutionOutputLineDto>();
        var last = _lastRecordedLineSent;
        foreach (var line in lines)
        {
            if (last != null)
            {
                // A data line that is not exactly one past the line before it is marked. Example:
                // last sent 10, batch 11 and 13 marks 13. No mark is added to the first line when
                // nothing has been sent yet.
                if (line.LineNumber != last.Value.LineNumber + 1 && line.LineNumber != long.MaxValue)
                {
                    // Writes into the line's own dictionary, so the change is visible to anyone
                    // holding that line.
                    line.Values["_SeriesBreakBefore"] = "true";
                }
            }
            list.Add(line);
            last = line;
        }
        return list.ToArray();
    }
    
    public string[]? RelevantFields { get; set; } = null;

    private IEnumerable<ScriptExecutionOutputLineDto> FilterDataStream(ScriptExecutionOutputLineDto[] lines)
    {
        foreach (var line in lines)
        {
            // Always push control lines
            if (line.LineNumber == long.MaxValue)
            {
                yield return line;
                continue;
            }

            if (Filters.Any(filter => filter.All(f => MatchLiveDataAbsoluteFilter(f, line))))
            {
                yield return line;
            }
        }
    }

    private bool MatchLiveDataAbsoluteFilter(ScriptExecutionStreamSubscriptionFilter filter, ScriptExecutionOutputLineDto line)
    {
        double val = line.Values.GetValueOrDefault(filter.FieldName, "").ToDoubleWithDefault(-1);
        if (val >= filter.FieldValueFrom && (filter.FieldValueTo == null || val <= filter.FieldValueTo))
        {
            return true;
        }
        return false;
    }

    private bool ShouldFilter()
    {
        if (!Filters.Any()) return false;

        return true;
    }

    public async Task SendEndOfDataToClientAsync()
    {
        await SendToClientAsync([CreateEndOfStreamDataLine()]).ConfigureAwait(false);
    }
    
    private static ScriptExecutionOutputLineDto CreateEndOfStreamDataLine()
    {
        // Empty values, so Lua processing skips it.
        return new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>(), LineNumber = long.MaxValue, IsRecord = false };
    }

    public async Task SendDataLoadedAndStartLiveDataToClientAsync(long? latestLineNumber)
    {
        // Seeds the unfiltered maximum with the latest database line, so live state turns true
        // only once a filtered line reaches it.
        _dataLoaded = true;
        _maxLineNumberWithoutFilter = latestLineNumber;
        await SendToClientAsync([CreateDataLoadedAndStartLiveDataLine()]).ConfigureAwait(false);
        // isLive is sent by SendToClientAsync
    }
    
    private static ScriptExecutionOutputLineDto CreateDataLoadedAndStartLiveDataLine()
    {
        return new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>{{ "_DataLoaded", "true" }}, LineNumber = long.MaxValue, IsRecord = false };
    }

    public async Task SendLiveDataToClientAsync(bool isLive)
    {
        // Set before sending, so the nested call detects no further change.
        _isLive = isLive;
        await SendToClientAsync([CreateLiveDataLine(isLive)]).ConfigureAwait(false);
    }
    
    private static ScriptExecutionOutputLineDto CreateLiveDataLine(bool isLive)
    {
        return new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>{{ "_LiveData", isLive.ToString() }}, LineNumber = long.MaxValue, IsRecord = false };
    }
    
    public async Task SendBeginningOfDataLineAsync(){
        // Clears deduplication, gap and live-tracking state so the stream can restart from the
        // first line.
        _lastRecordedLineSent = null;
        CurrentFromPosition = null;
        _maxLineNumberWithFilter = null;
        _maxLineNumberWithoutFilter = null;
        _variablesInitialized = false;
        
        // Marks loading as done at once, so live state can be calculated from the first batch
        // after this call.
        _dataLoaded = true;
        await SendToClientAsync([CreateBeginningOfDataLine()]).ConfigureAwait(false);
    }
    
    private static ScriptExecutionOutputLineDto CreateBeginningOfDataLine()
    {
        return new ScriptExecutionOutputLineDto { Values = new Dictionary<string, string>{{ "_BeginningOfData", true.ToString() }}, LineNumber = long.MaxValue, IsRecord = false };
    }

    /// <summary>
    /// Yields only Query, not the other members.
    /// </summary>
    public void Deconstruct(out StreamRequest query)
    {
        query = Query;
    }
}
