using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Scripts.LuaScripts.Reductions;
using SollaRix.Server.Utils.Common.Extensions;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts;
using NorraVio.Device.Messages.Scripts.Commands;
using Microsoft.Extensions.Logging;
using NLua;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;

public class LuaFirmwareScriptRunner : ILuaFirmwareScriptRunner, IScheduledProcessor
{
    private readonly IDictionary<string, SimulatedSubscription> _subscriptions = new Dictionary<string, SimulatedSubscription>();
    private readonly ILogger _logger;
    private readonly BasicSharedScheduler _scheduler;
    private const double DefaultTemperature = 25.0;
    private object _luaLock = new();
    private object _bufferLock = new();
    private Action<IDto> _onUpstreamEvent;
    private Lua? _luaRuntime;
    private bool _isStopping;
    private Reductions.ReductionFilter _filter;

    public LuaFirmwareScriptRunner(ILogger logger,
        BasicSharedScheduler scheduler,
        ScriptWorkConfiguration configuration,
        Action<IDto> onUpstreamEvent)
    {
        _logger = logger;
        _scheduler = scheduler;
        _onUpstreamEvent = onUpstreamEvent;
        Configuration = configuration;
        State = new LuaFirmwareScriptRunnerState();
    }

    public ScriptWorkConfiguration Configuration { get; internal init; }

    public LuaFirmwareScriptRunnerState State { get; set; }

    public void SendScriptStarted()
    {
        State.Parameter = new ScriptExecutionParameterDto(Configuration.ExperimentId,
            Configuration.ExperimentName,
            Configuration.CellGroupId,
            Configuration.CellGroupName,
            Configuration.ScriptId,
            Configuration.ScriptName);
        State.CreatedOn = DateTimeOffset.Now;

        SendOverview();
    }

    public void Print(object severity, string message)
    {
        var severityString = severity?.ToString() ?? "";
        // Numeric severities map through MapSeverity. Anything else, including null, is logged as
        // a warning with the raw severity.
        var isNumber = int.TryParse(severityString, out var parsedSeverity);
        if (isNumber)
        {
            _logger.Log(MapSeverity(parsedSeverity), "Lua message: {Message}", message);
        }
        else
        {
            _logger.LogWarning("Lua message: {Severity} {Message}", severity, message);
        }
    }

    public void Write(string fileName, bool record, string data)
    {
        _logger.LogInformation("Lua write target {File} record={Record} data={Data}", fileName, record, data);
    }

    /// <summary>
    /// Handles CSV data output from Lua scripts. The data is added to the output buffer and, if applicable, streamed to subscribers. Example Lua call: ec.Write_CSV_Data(fileName, true, "")
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="record"></param>
    /// <param name="data"></param>
    public void Write_CSV_Data(string fileName, bool record, string data)
    {
        if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(data))
        {
            return;
        }

        lock (_bufferLock)
        {
            // Data is accepted only after Write_CSV_Header has created a buffer for this file.
            // Rows written before that are logged and discarded.
            if (!State.OutputBuffers.TryGetValue(fileName, out var buffer))
            {
                _logger.LogWarning("No header found for CSV file {File}", fileName);
                return;
            }

            try
            {
                // Values are tab-separated and are matched to the header columns by the buffer
                // after the timestamp is added.
                var items = data.Split('\t');
                var values = TimestampHelper.AddUnixTimestampToValues(items, buffer, fileName, State);
                // Recorded rows are stored and get a line number that replay and trimming use.
                // Display-only rows are parsed for live subscribers but are not kept in Lines.
                if (record)
                {
                    var lineNumber = buffer.AddLine(values);
                    var dict = buffer.Lines[lineNumber];
                    // Only subscriptions that have finished their historical replay receive live
                    // rows. Until then, new rows reach them through the replay of Lines.
                    if (_subscriptions.TryGetValue(fileName, out var subscription) && subscription.IsLive)
                    {
                        SendLiveData(subscription, lineNumber, dict, true);
                    }
                }
                else
                {
                    var (lineNumber, dict) = buffer.ParseDisplayOnly(values);
                    if (_subscriptions.TryGetValue(fileName, out var subscription) && subscription.IsLive)
                    {
                        SendLiveData(subscription, lineNumber, dict, false);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                _logger.LogWarning(ex, "Failed to write CSV data to {File}", fileName);
            }
        }
    }

    private List<string> ParseColumnKeys(JsonElement[] jsonArray)
    {
        // Columns without a usable Name are dropped here, but ParseFieldTypes keeps them with an
        // empty name. When that happens, ColumnKeys and FieldTypes can differ in length and
        // position.
        return jsonArray.Select(e => e.GetProperty("Name").GetString())
            .Where(n => !string.IsNullOrWhiteSpace(n))
            .Select(n => n!)
            .ToList();
    }

    private List<ExportFieldTypeDto> ParseFieldTypes(JsonElement[] jsonArray)
    {
        return jsonArray.Select(e => new ExportFieldTypeDto
            {
                Name = e.GetProperty("Name").GetString() ?? string.Empty,
                Unit = e.TryGetProperty("Unit", out var u) ? u.GetString() ?? string.Empty : string.Empty,
                FieldType = e.TryGetProperty("FieldType", out var ft) ? ft.GetString() ?? "decimal" : "decimal"
            })
            .ToList();
    }

    private int? FindTimestampColumnIndex(List<string> columnKeys)
    {
        // The match on "t" ignores case, and the first match wins. When there is no such column,
        // IndexOfT stays null.
        var indexOfTimestamp = columnKeys.FindIndex(k => k.Equals("t", StringComparison.OrdinalIgnoreCase));
        return indexOfTimestamp >= 0 ? indexOfTimestamp : null;
    }

    private void AddUnixTimestampField(string fileName, List<string> columnKeys, List<ExportFieldTypeDto> fieldTypes, ref int? indexOfT)
    {
        var unixTimestampField = new ExportFieldTypeDto { Name = "t_unix", Unit = "s", FieldType = "epoch" };

        // Only log.txt gets the epoch column first. Every other file gets it appended last, so
        // column positions depend on the file name.
        if (fileName == "log.txt")
        {
            // Insert as first column for log.txt
            columnKeys.Insert(0, "t_unix");
            fieldTypes.Insert(0, unixTimestampField);
            // Adjust indexOfT if it exists
            indexOfT = indexOfT.HasValue ? indexOfT + 1 : null;
        }
        else
        {
            // Add at the end for other files
            columnKeys.Add("t_unix");
            fieldTypes.Add(unixTimestampField);
        }
    }

    /// <summary>
    /// Handles CSV header creation from Lua scripts. The header defines the column structure for subsequent CSV data writes. Example Lua call: ec.Write_CSV_Header(fileName, {{Name='a'},{Name='b'}})
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="header"></param>
    public void Write_CSV_Header(string fileName, object header)
    {
        if (string.IsNullOrWhiteSpace(fileName) || header == null)
        {
            return;
        }

        lock (_bufferLock)
        {
            try
            {
                var headerJson = header.ToString();
                if (string.IsNullOrWhiteSpace(headerJson))
                {
                    return;
                }

                JsonElement[]? jsonArray;
                // The Lua header arrives as a string of comma-separated objects, so wrapping it in
                // brackets turns it into one JSON array. AllowTrailingCommas tolerates a trailing
                // comma left after the last object.
                var fullHeaderJson = "[" + headerJson + "]";
                jsonArray = JsonSerializer.Deserialize<JsonElement[]>(fullHeaderJson, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true,
                    AllowTrailingCommas = true
                });

                if (jsonArray == null)
                { 
                    return;
                }

                var columnKeys = ParseColumnKeys(jsonArray);
                var fieldTypes = ParseFieldTypes(jsonArray);
                var indexOfT = FindTimestampColumnIndex(columnKeys);

                // Add Unix timestamp as a field
                AddUnixTimestampField(fileName, columnKeys, fieldTypes, ref indexOfT);

                // Writing a header again for the same file replaces its buffer, which discards
                // every line recorded under the old header.
                State.OutputBuffers[fileName] = new OutputBuffer
                {
                    ColumnKeys = columnKeys,
                    FieldTypes = fieldTypes.ToArray(),
                    IndexOfT = indexOfT
                };

                SendOverview();
            }
            catch (JsonException ex)
            {
                _logger.LogWarning(ex, "Failed to parse CSV header for {File}", fileName);
            }
        }
    }

    public void SetScriptProgress(double cycle, double step, double progress)
    {
        _logger.LogDebug("Script progress cycle={Cycle} step={Step} progress={Progress}", cycle, step, progress);
    }

    /// <summary>
    /// Sets the script execution state from Lua and handles state transitions. Example Lua call: ec.SetScriptExecutionState("Running")
    /// </summary>
    /// <param name="state"></param>
    public void SetScriptExecutionState(string state)
    {
        _logger.LogDebug("Script state set to {State}", state);
        State.CurrentState = state;

        switch (state)
        {
            case "Running":
                // StartedOn keeps the first transition to Running, so resuming with Running again
                // does not move it.
                if (!State.StartedOn.HasValue)
                {
                    State.StartedOn = DateTimeOffset.UtcNow;
                }
                break;

            case "Paused":
                State.PausedOn = DateTimeOffset.UtcNow;
                break;

            // All three end states stamp EndedOn, tell every subscriber that data has ended, and
            // request a stop. The runtime itself is released later, on the next scheduler pass.
            case "Finished" or "Stopped" or "Aborted":
                State.EndedOn = DateTimeOffset.UtcNow;
                // Notify all subscribers that the data stream has ended
                SimulatedSubscription[] endedSubscriptions;
                lock (_bufferLock)
                {
                    endedSubscriptions = _subscriptions.Values.ToArray();
                }
                foreach (var subscription in endedSubscriptions)
                {
                    SendEndOfData(subscription);
                }

                StopInternally();
                break;
        }

        SendOverview();
    }

    /// <summary>
    /// Sets an output variable from Lua. The last argument is typically the value. Example Lua call: ec.SetOutputVariable("DID", "00001234")
    /// </summary>
    /// <param name="values"></param>
    /// <returns></returns>
    public object SetOutputVariable(params object[] values)
    {
        _logger.LogDebug("SetOutputVariable invoked with {Count} args", values.Length);
        // The last argument is returned so the Lua caller gets the value back. With no arguments,
        // null is returned.
        return values.Length > 0 ? values.Last() : null!;
    }

    /// <summary>
    /// Gets an input variable by key. Returns the value configured for the script execution. Example Lua call: ec.GetInputVariable("SN")
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public object GetInputVariable(string key) => Configuration.InputVariables.TryGetValue(key, out var n) ? n : null!;

    /// <summary>
    /// Simulates requesting temperature from the real system. Always returns a fixed temperature value. Example Lua call: ec.RequestTemperature()
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public double RequestTemperature(params object[] a)
    {
        _logger.LogDebug("RequestTemperature -> {Temperature}", DefaultTemperature);
        return DefaultTemperature;
    }

    /// <summary>
    /// Simulates self-calibration of the real system. Always reports success. Example Lua call: ec.SelfCal()
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public bool SelfCal(params object[] args)
    {
        _logger.LogDebug("SelfCal invoked with {Count} args", args.Length);
        return true;
    }

    /// <summary>
    /// Simulates writing a tag to the real system's EEPROM. Always reports success. Example Lua call: ec.EEPROM_WriteTag("tag", "value", 0, 0)
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public bool EEPROM_WriteTag(params object[] args) // EEPROM_WriteTag(tag, value, pagenum, index)
    {
        _logger.LogDebug("EEPROM_WriteTag invoked with {Count} args", args.Length);
        return true;
    }

    /// <summary>
    /// Simulates writing calibration data to the real system's EEPROM. Always reports success. Example Lua call: ec.EEPROM_WriteCal(...)
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public bool EEPROM_WriteCal(params object[] args) // EEPROM_WriteCalDat
    {
        _logger.LogDebug("EEPROM_WriteCal invoked with {Count} args", args.Length);
        return true;
    }

    /// <summary>
    /// Simulates aborting the script execution. Always returns false. Example Lua call: ec.Exit()
    /// </summary>
    /// <returns></returns>
    public bool Exit() => false;

    /// <summary>
    /// Sends an overview update to the upstream system with current state and export information. Called when state changes or headers are updated. Constructs a ScriptExecutionOverviewDto from the runner's state and sends it via the upstream event callback.
    /// </summary>
    private void SendOverview()
    {
        // The overview reads OutputBuffers, so it takes the buffer lock. Callers that already hold
        // the lock, such as Write_CSV_Header, re-enter it on the same thread.
        lock (_bufferLock)
        {
            var exports = State.OutputBuffers
                .Select(kvp => new ExportDto
                {
                    Name = kvp.Key,
                    LastLineNumber = kvp.Value.Lines.Count,
                    FieldTypes = kvp.Value.FieldTypes
                })
                .ToArray();

            var endType = State.CurrentState switch
            {
                "Finished" => ScriptExecutionEndTypeDto.Finished,
                "Stopped" => ScriptExecutionEndTypeDto.Stopped,
                "Aborted" => ScriptExecutionEndTypeDto.Aborted,
                _ => (ScriptExecutionEndTypeDto?)null
            };

            var overview = new ScriptExecutionOverviewDto()
            {
                ScriptExecutionId = Configuration.ScriptExecutionId.Id.ThrowIfDefault("script execution id is not set"),
                ScriptExecutionAttempt = Configuration.ScriptExecutionId.Attempt,
                CreatedOn = State.CreatedOn,
                StartedOn = State.StartedOn,
                EndedOn = State.EndedOn,
                PausedOn = State.PausedOn,
                Parameter = State.Parameter,
                Exports = exports.Length > 0 ? exports : null,
                ScriptExecutionEndType = endType
            };

            try
            {
                // An upstream failure is only logged, so a broken receiver does not stop the
                // script.
                _onUpstreamEvent(overview);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to send overview update");
            }
        }
    }

    /// <summary>
    /// Maps Lua severity levels to .NET LogLevel values. Converts a double severity representing log severity to the appropriate LogLevel enum value.
    /// </summary>
    /// <param name="severity">A double representing severity: 0 = error, 1 = warning, 2+ = information. </param>
    /// <returns>The corresponding LogLevel.</returns>
    private static LogLevel MapSeverity(double severity) => severity switch
    {
        0 => LogLevel.Error,
        1 => LogLevel.Warning,
        _ => LogLevel.Information,
    };

    public void Start()
    {
        // The stop flag is cleared before registering with the scheduler, so a runner that stopped
        // earlier can start again.
        _isStopping = false;

        SendScriptStarted();

        lock (_luaLock)
        {
            try
            {
                _luaRuntime = CreateLuaEnvironment();
                LoadLuaScriptFromString(_luaRuntime, Configuration.Script);
                _scheduler.Register(this);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to create lua environment: " + e.Message);
                // When setup fails, the runner never registers with the scheduler. Aborted still
                // sets the stop flag and notifies subscribers.
                SetScriptExecutionState("Aborted");
            }
        }
    }
        

    private void StopInternally()
    {
        _logger.LogDebug("StopInternally invoked");
        _isStopping = true;
    }

    private Lua CreateLuaEnvironment()
    {
        // create a fresh Lua runtime
        var runtime = new Lua(openLibs: true);
        runtime.State.Encoding = System.Text.Encoding.UTF8;

        // The Lua scripts reach this runner through the global "simulator", and every callback
        // above is called through it.
        runtime["simulator"] = this;

        LoadLuaScript(runtime, "simulator_ec_communication.lua", "simulator_ec_communication");
        LoadLuaScript(runtime, "battery.lua", "battery");
        // Both files load under the chunk name "battery". Definitions in real_battery.lua replace
        // those of the same name from battery.lua because it runs second.
        LoadLuaScript(runtime, "real_battery.lua", "battery"); // overwrites battery.lua stuff with real_battery.lua stuff,
        LoadLuaScript(runtime, "simulator.lua", "simulator");

        return runtime;
    }

    private void LoadLuaScript(Lua luaRuntime, string scriptFileName, string? chunkName = null)
    {
        lock (_luaLock)
        {
            try
            {
                var fullPath = Path.Join(AppContext.BaseDirectory, scriptFileName);
                var script = File.ReadAllText(fullPath);
                luaRuntime.DoString(script, chunkName ?? Path.GetFileNameWithoutExtension(scriptFileName));
            }
            catch (Exception ex)
            {
                SendErrorToLua(luaRuntime, "Failed to load Lua script " + scriptFileName + ": " + ex.Message);
                throw;
            }
        }
    }

    private void LoadLuaScriptFromString(Lua runtime, string script, string? chunkName = null)
    {
        lock (_luaLock)
        {
            try
            {
                runtime.DoString(script, chunkName ?? "script");
            }
            catch (Exception ex)
            {
                SendErrorToLua(runtime, "Failed to load script" + ex.Message);
                throw;
            }
        }
    }

    public async Task<bool> ProcessAsync()
    {
        // Shutdown happens here on the scheduler thread rather than in SetScriptExecutionState.
        // That way the runtime is never disposed while Beat is running under the Lua lock.
        if (_isStopping)
        {
            _scheduler.Unregister(this);

            lock (_luaLock)
            {
                _luaRuntime?.Dispose();
                _luaRuntime = null;
            }

            // Returning false after unregistering ends this runner's scheduling.
            return false;
        }

        // Beat runs only in Running or Resumed. In any other state the call returns false without
        // advancing the script.
        var stateAllowsGenerateNewSample = State.CurrentState is "Running" or "Resumed";
        if (!stateAllowsGenerateNewSample)
        {
            return false;
        }

        lock (_luaLock)
        {
            try
            {
                _luaRuntime?.DoString("Beat()");
            }
            catch (Exception e)
            {
                if (_luaRuntime != null)
                {
                    SendErrorToLua(_luaRuntime, "Failed to generate new sample: " + e.Message);
                }
                _logger.LogError(e, "Failed to generate new sample: " + e.Message);

                // Any error inside Beat aborts the whole run, so the next pass disposes the
                // runtime.
                SetScriptExecutionState("Aborted");
            }
        }

        // The short delay after each beat keeps one sample from running straight into the next.
        await Task.Delay(10).ConfigureAwait(false);
        return true;
    }

    /// <summary>
    /// Starts streaming script execution data to a subscriber.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="writer"></param>
    public void StartSteamData(StartStreamData message, ChannelWriter<StreamDataResultItem> writer, CancellationToken token)
    {
        var subscription = new SimulatedSubscription { Message = message, Writer = writer, Token = token };
        // A second subscription for the same file replaces the first one in the dictionary. The
        // earlier writer then gets no further data from here.
        lock (_bufferLock)
        {
            _subscriptions[message.FileName] = subscription;
        }
        SendInitialData(subscription);
    }

    /// <summary>
    /// Sends initial historical data for a subscription.
    /// </summary>
    private void SendInitialData(SimulatedSubscription subscription)
    {
        lock (_bufferLock)
        {
            if (State.OutputBuffers.TryGetValue(subscription.Message.FileName, out var buffer))
            {
                // Position is the first line number to send, so trimmed lines do not shift it.
                // The list is copied before writing begins.
                foreach (var (lineNumber, data) in buffer.Lines.Where(l => l.Key >= subscription.Message.Position).ToList())
                {
                    if (subscription.Token.IsCancellationRequested)
                    {
                        break;
                    }

                    var dataItem = new StreamDataResultItem
                    {
                        ScriptExecutionId = Configuration.ScriptExecutionId,
                        FileName = subscription.Message.FileName,
                        Data = new NewExportDataDto
                        {
                            ScriptExecutionId = Configuration.ScriptExecutionId,
                            FileName = subscription.Message.FileName,
                            Record = true,
                            LineNumber = lineNumber,
                            Values = data
                        },
                    };
                    // Each write blocks until the channel accepts the item, while the buffer lock
                    // is held. A slow reader therefore stalls CSV writes from Lua.
                    subscription.Writer.WriteAsync(dataItem, subscription.Token).AsTask().Wait(subscription.Token);
                }
            }

            // The subscription goes live inside the same lock as the replay. This way no recorded
            // row can fall between the end of the replay and the start of live data.
            subscription.IsLive = true;
            SendDataIsLive(subscription);
            _logger.LogDebug("Subscription to {File} is now live", subscription.Message.FileName);

            // If script already ended, notify immediately
            if (State.EndedOn.HasValue)
            {
                SendEndOfData(subscription);
            }
        }
    }

    /// <summary>
    /// Sends the end-of-data event to a subscriber.
    /// </summary>
    private void SendEndOfData(SimulatedSubscription subscription)
    {
        var eventItem = new StreamDataResultItem
        {
            ScriptExecutionId = Configuration.ScriptExecutionId,
            FileName = subscription.Message.FileName,
            Event = StreamDataResultEvent.EndOfFile
        };
        // Like the other senders, this one checks cancellation first, since Wait throws if the
        // token is already cancelled.
        if (subscription.Token.IsCancellationRequested)
        {
            return;
        }

        subscription.Writer.WriteAsync(eventItem, subscription.Token).AsTask().Wait(subscription.Token);
    }

    /// <summary>
    /// Sends the live-data indicator to a subscriber.
    /// </summary>
    private void SendDataIsLive(SimulatedSubscription subscription)
    {
        if (subscription.Token.IsCancellationRequested)
        {
            return;
        }

        var eventItem = new StreamDataResultItem()
        {
            ScriptExecutionId = Configuration.ScriptExecutionId,
            FileName = subscription.Message.FileName,
            Event = StreamDataResultEvent.Live
        };
        subscription.Writer.WriteAsync(eventItem, subscription.Token).AsTask().Wait(subscription.Token);
    }

    /// <summary>
    /// Sends live data to a subscriber.
    /// </summary>
    private void SendLiveData(SimulatedSubscription subscription, int lineNumber, Dictionary<string, string> value, bool record)
    {
        if (subscription.Token.IsCancellationRequested)
        {
            return;
        }

        var dataItem = new StreamDataResultItem
        {
            ScriptExecutionId = Configuration.ScriptExecutionId,
            FileName = subscription.Message.FileName,
            Data = new NewExportDataDto
            {
                ScriptExecutionId = Configuration.ScriptExecutionId,
                FileName = subscription.Message.FileName,
                Record = record,
                LineNumber = lineNumber,
                Values = value
            },
        };
        subscription.Writer.WriteAsync(dataItem, subscription.Token).AsTask().Wait(subscription.Token);
    }

    /// <summary>
    /// Marks data as transferred (logically removes it). It may not be kept until there is no more position who needs the data
    /// </summary>
    /// <param name="scriptExecutionId"></param>
    /// <param name="fileName"></param>
    /// <param name="untilLineNumber"></param>
    public void MarkAsTransferred(Guid scriptExecutionId, string? fileName, long? untilLineNumber)
    {
        lock (_bufferLock)
        {
            // A null file name drops every buffer for this run. A file name without
            // untilLineNumber drops only that file's buffer.
            if (fileName == null)
            {
                State.OutputBuffers.Clear();
                return;
            }
            if (untilLineNumber != null)
            {
                if (State.OutputBuffers.TryGetValue(fileName, out var buffer))
                {
                    // Trimming starts at the lowest remaining key and walks upward until a key
                    // exceeds untilLineNumber. For an empty buffer the default key is 0, so only
                    // keys 0 and up through untilLineNumber are removed.
                    var n = buffer.Lines.FirstOrDefault();
                    var lineNumber = n.Key;
                    // Each increment removes one consecutive key, so lines 5..9 with
                    // untilLineNumber 7 remove 5, 6 and 7 and keep 8 and 9. Keys missing in that
                    // range are skipped harmlessly because Remove on an absent key does nothing.
                    while (lineNumber <= untilLineNumber)
                    {
                        buffer.Lines.Remove(lineNumber);
                        lineNumber++;
                    }
                }
            }
            else
            {
                State.OutputBuffers.Remove(fileName);
            }
        }
    }

    public void SendErrorToLua(Lua runtime, string message)
    {
        lock (_luaLock)
        {
            try
            {
                _logger.LogWarning("Sending error to Lua: {Message}", message);
                var escapedMessage = message
                    .Replace("\\", "\\\\")
                    .Replace("'", "\\'")
                    .Replace("\r", "\\r")
                    .Replace("\n", "\\n");
                // The interpolation {0} is the literal number 0, so these messages log at error
                // severity through MapSeverity. Quotes, backslashes and line breaks are escaped to
                // keep the Lua string literal intact.
                var script = $"ec.print({0}, '{escapedMessage}')";
                runtime.DoString(script, "chunk");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to send error message to Lua script.");
            }
        }
    }

    /// <summary>
    /// Configures the recording criteria for filtering script execution data. Initializes the reduction filter if it is not already instantiated, and sets redundancy error thresholds and time delta criteria based on provided measurement intervals.
    /// </summary>
    /// <param name="v12"></param>
    /// <param name="v1R"></param>
    /// <param name="v2R"></param>
    /// <param name="i"></param>
    /// <param name="t"></param>
    public void SetRecordingCriteria(double v12, double v1R, double v2R, double i, double t)
    {
        if (_filter == null)
        {
            _filter = CreateFilter();
        }

        // Channels 0 and 5 keep a threshold of 0, matching the flags in CreateFilter that leave
        // those channels unreduced. Channels 1 to 4 take v12, v1R, v2R and i in that order.
        _filter.Settings.RedErr = [0, v12, v1R, v2R, i, 0];
        _filter.Settings.TimeDeltaInS = t;
    }

    /// <summary>
    /// Processes sample data through the reduction filter for recording decisions. Initializes the filter if it is not already instantiated, then sends the sample values to the filter for evaluation to determine whether data should be recorded based on filter criteria.
    /// </summary>
    /// <param name="args"></param>
    public void Filter(params double[] args)
    {
        if (_filter == null)
        {
            _filter = CreateFilter();
        }

        // The first value is passed separately and also stays inside the value array. When the
        // array is empty, reading args[0] throws.
        _filter.FilterAsync(new ReductionFilterSample(args[0], args));
    }

    /// <summary>
    /// Creates and configures a new reduction filter with default settings. Initializes the filter with default reduction settings that control data sampling behavior, including channel selection flags, redundancy error thresholds per channel, time-based maximum intervals, and maximum consecutive drop limits. Constructs the filter with a callback handler that invokes the OnFiltered callback.
    /// </summary>
    /// <returns>A configured ReductionFilter instance ready for data filtering operations.</returns>
    private ReductionFilter CreateFilter()
    {
        // With six channels, the two outer ones are never reduced. A sample is forced through
        // after 1000 consecutive drops or after the time interval set by TimeDeltaInS, which
        // defaults to 600 seconds.
        var settings = new ReductionFilterSettings(6)
        {
            MaxConsecutiveDrops = 1000,
            ReduceChannel = [false, true, true, true, true, false],
            RedErr = [0, 0.01, 0.01, 0.01, 0.01, 0],
            TimeDeltaInS = 600,
        };

        return new ReductionFilter(settings, (sample, record) =>
        {
            CallOnFiltered(record, sample.Val);
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// Invokes the Lua OnFiltered callback function with filter results, passing a boolean record flag followed by the filtered values as comma-separated arguments.
    /// </summary>
    /// <param name="record"></param>
    /// <param name="args"></param>
    private void CallOnFiltered(bool record, double[] args)
    {
        // The flag is written in lower case to form a Lua boolean, and the numbers use the
        // invariant culture, so a value like 3.5 never becomes "3,5". For example,
        // OnFiltered(true, 0, 3.5).
        var script = $"OnFiltered({record.ToString().ToLowerInvariant()}, {args.Select(a => a.ToString(CultureInfo.InvariantCulture)).ToArray().JoinArrayByComma()})";

        try
        {
            // This call is not wrapped in the Lua lock.
            _luaRuntime.DoString(script, "onFilter");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to execute OnFiltered callback in Lua script");
        }
    }

    public void LiveUpdateScript(string updateScript)
    {
        lock (_luaLock)
        {
            try
            {
                _luaRuntime.DoString(updateScript, "script");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to live update Lua script");
                if (!State.EndedOn.HasValue)
                {
                    SetScriptExecutionState("Aborted");
                }
            }
        }
    }

    public void ExecuteLuaDuringScriptExecution(string luaCommandScript)
    {
        lock (_luaLock)
        {
            try
            {
                _luaRuntime.DoString(luaCommandScript, "liveCommand");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to execute Lua command during script execution");
                if (!State.EndedOn.HasValue)
                {
                    SetScriptExecutionState("Aborted");
                }
            }
        }
    }
}
