/*
 * Runs one script execution on a board connection and turns the board's messages into rows of
 * named files, which it sends to a script actor. CreatedAsync gets the actor and must run before
 * any other member that tells it. StartAsync writes the remaining file headers and resets the
 * board. HandleAsync then drives a phase machine in which an InitCompletedMessage either starts a
 * temperature-control wait or sends the script at once. While the script runs, progress, log,
 * data, variable and temperature messages go to writers that share an extrapolated board clock and
 * one log message counter. Stop, cancel and final execution states send ScriptEnded and drop the
 * actor reference.
 */
using System.Globalization;
using NorraVio.Board;
using NorraVio.Board.Messages;
using NorraVio.Core.Extensions;
using NorraVio.Core.Message;
using NorraVio.Core.Reasons;
using NorraVio.Core.Settings;
using NorraVio.Hardware.Commands;
using NorraVio.Scripts.Messages;
using NorraVio.Scripts.State;
using NorraVio.Server.Messages;
using NorraVio.Worker.Messages;
using NorraVio.Worker.Work.Base;
using Microsoft.Extensions.Logging;

namespace NorraVio.Scripts.Work;

/// <summary>
/// The configuration parameter only seeds the Configuration property; UpdateScriptAsync later
/// replaces that property, so members read Configuration rather than the parameter.
/// </summary>
public class ScriptTask(
    ScriptWorkConfiguration configuration,
    RateLimitSettings rateLimitSettings,
    IScriptActorManager scriptActorManager) : IScriptTask
{
    /// <summary>
    /// Target file names for the script actor. The log header is written in CreatedAsync and every
    /// other header in StartAsync, so each file has its header before any row that StartScriptAsync
    /// or HandleAsync writes.
    /// </summary>
    private const string ChannelLogFileName = "log.txt";
    private const string ProgressFileName = "Progress.txt";
    private const string TemperatureControllerRequestFileName = "T-Controller-Request.txt";
    private const string TemperatureControllerCurrentFileName = "T-Controller-State.txt";
    private const string TemperatureControllerCurrentWaitFileName = "T-Controller-State-Wait.txt";
    private const string OutputVariablesFileName = "Output-Variables.txt";
    private const string InputVariablesFileName = "Input-Variables.txt";
    /// <summary>
    /// Null until CreatedAsync and again after ReleaseScriptActor; every writer dereferences it
    /// with the null-forgiving operator.
    /// </summary>
    private ScriptActor? _scriptActor;
    /// <summary>
    /// Drop counters are never reset, so the "Starting dropping" message appears at most once per
    /// task for each kind, and a warning follows every thousandth drop.
    /// </summary>
    private int _droppedData = 0;
    private int _droppedLog = 0;
    /// <summary>
    /// When the settings section is missing, each limiter falls back to 1000 messages per 10
    /// seconds.
    /// </summary>
    private readonly SmoothRateLimiter _dataRateLimiter = new(rateLimitSettings.ChannelData?.Count ?? 1000, TimeSpan.FromSeconds(rateLimitSettings.ChannelData?.PerSeconds ?? 10));
    private readonly SmoothRateLimiter _logRateLimiter = new(rateLimitSettings.ChannelLog?.Count ?? 1000, TimeSpan.FromSeconds(rateLimitSettings.ChannelLog?.PerSeconds ?? 10));
    /// <summary>
    /// Set to InProgress only after StartScriptAsync's send succeeds, and to Finished or Aborted by
    /// HandleScriptExecutionStateAsync; UpdateScriptAsync uses it to decide whether to send a new
    /// script.
    /// </summary>
    private WorkState _state;
    /// <summary>
    /// Returned unchanged by CalculateLogMessageTime until the first board timestamp arrives,
    /// because setting the backing field directly leaves the offset null.
    /// </summary>
    private string _lastLogOrDataMessageTime = "-16";
    private DateTimeOffset? _lastLogOrDataMessageDateTimeOffset;
    private int _logMessageIndex = 0;
    /// <summary>
    /// Init until the first InitCompletedMessage. It then moves to TemperatureControl or Script,
    /// and to Reset while a failed send is being retried.
    /// </summary>
    private ScriptWorkPhase _phase = ScriptWorkPhase.Init;
    /// <summary>
    /// Counts resends; it is also used to number send attempts in log messages.
    /// </summary>
    private int _scriptStartCounter = 0;
    /// <summary>
    /// Last state written with the record flag set. It stays null until the first check, which
    /// makes that first check always record.
    /// </summary>
    private TemperatureState _lastRecordedTemperatureState = null!;
    /// <summary>
    /// Most recent state seen. It is written once more with the record flag when a change is
    /// detected and it was not yet recorded, so the file keeps the value from just before the
    /// change.
    /// </summary>
    private TemperatureState _desiredCurrentStateTemperature = null!;
    /// <summary>
    /// Active setpoint request, including its wait bookkeeping. It is replaced whole by each new
    /// request and is also replayed into the script by StartScriptAsync.
    /// </summary>
    private ScriptTemperatureRequest? _requestTemperatureControllerSetPoint;

    public ScriptExecutionId ScriptExecutionId => Configuration.ScriptExecutionId;
    public ScriptWorkConfiguration Configuration { get; private set; } = configuration;

    /// <summary>
    /// Setting a board time also stamps the local time it arrived, which CalculateLogMessageTime
    /// extrapolates from.
    /// </summary>
    private string LastLogOrDataMessageTime
    {
        get => _lastLogOrDataMessageTime;
        set
        {
            _lastLogOrDataMessageTime = value;
            _lastLogOrDataMessageDateTimeOffset = DateTimeOffset.Now;
        }
    }

    /// <summary>
    /// Estimates the current board time as the last board time plus local seconds elapsed since it
    /// arrived. For example, "120.5" received 2.25 s ago gives "122.75". If the stored string does
    /// not convert to a number, 0 is used as the base.
    /// </summary>
    private string CalculateLogMessageTime => _lastLogOrDataMessageDateTimeOffset is null
        ? LastLogOrDataMessageTime
        : ((LastLogOrDataMessageTime.ToDouble() ?? 0) + (DateTimeOffset.Now - _lastLogOrDataMessageDateTimeOffset.Value).TotalSeconds).ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Must run first: it gets or creates the actor for this execution, announces creation and
    /// writes the log header so that the "Queued" line can be logged before the script starts.
    /// </summary>
    public async Task CreatedAsync()
    {
        _scriptActor = await scriptActorManager.GetOrCreateAsync(Configuration.ScriptExecutionId).ConfigureAwait(false);
        await _scriptActor.TellAsync(new ScriptCreated(Configuration)).ConfigureAwait(false);

        await _scriptActor.TellAsync(new ScriptFileHeader(Configuration, ChannelLogFileName, CreateLogFieldList())).ConfigureAwait(false);
        await LogInScriptLogAsync("Queued script on " + DateTime.Now.ToString("g"), "INFO").ConfigureAwait(false);
    }

    public string Description => $"{Configuration.ExperimentName} {Configuration.CellGroupName} {Configuration.ScriptName}";

    /// <summary>
    /// Writes the headers for every other file, then resets the board. The script itself is sent
    /// later, when HandleAsync sees InitCompletedMessage.
    /// </summary>
    public async Task StartAsync(IBoardConnection boardConnection)
    {
        await _scriptActor!.TellAsync(new ScriptStarted(Configuration)).ConfigureAwait(false);
        await _scriptActor.TellAsync(new ScriptFileHeader(Configuration, ProgressFileName, CreateProgressFieldList())).ConfigureAwait(false);
        await _scriptActor.TellAsync(new ScriptFileHeader(Configuration, TemperatureControllerRequestFileName, CreateTemperatureControllerRequestFieldList())).ConfigureAwait(false);
        await _scriptActor.TellAsync(new ScriptFileHeader(Configuration, TemperatureControllerCurrentFileName, CreateTemperatureControllerCurrentFieldList())).ConfigureAwait(false);
        await _scriptActor.TellAsync(new ScriptFileHeader(Configuration, TemperatureControllerCurrentWaitFileName, CreateTemperatureControllerClimatePhaseCurrentFieldList())).ConfigureAwait(false);
        await _scriptActor.TellAsync(new ScriptFileHeader(Configuration, OutputVariablesFileName, CreateOutputVariablesFieldList())).ConfigureAwait(false);
        await _scriptActor.TellAsync(new ScriptFileHeader(Configuration, InputVariablesFileName, CreateInputVariablesFieldList())).ConfigureAwait(false);
        
        await LogInScriptLogAsync("Started script on " + DateTime.Now.ToString("g"), "INFO").ConfigureAwait(false);

        // Only the reset happens here; the transition out of Init is driven by the board's
        // InitCompletedMessage.
        await StartResetAsync(boardConnection).ConfigureAwait(false);
    }

    private async Task StartResetAsync(IBoardConnection boardConnection)
    {
        await boardConnection.TechnicalResetAsync("Reset before script start").ConfigureAwait(false);
    }

    /// <summary>
    /// Builds one command sequence: an optional controller lookup, an optional replay of the
    /// current setpoint request, the input variables, and finally the script.
    /// </summary>
    private async Task StartScriptAsync(IBoardConnection boardConnection)
    {
        var sequence = SerialCommandSequence.Create();

        // The lookup line is added only when both the controller id and name are set.
        if (Configuration is { TemperatureControllerId: not null, TemperatureControllerName: not null  })
        {
            // Backslashes are doubled before quotes are escaped. In the other order, the backslash
            // added before each quote would be doubled too; with this order a"b becomes a\"b.
            var escapedName = Configuration.TemperatureControllerName.Replace("\\", "\\\\").Replace("\"", "\\\"");
            var getTemperatureController = "temperatureController = { name = \"" + escapedName + "\"}";
            sequence.AddOneLineCommand(getTemperatureController);
        }

        if (_requestTemperatureControllerSetPoint is not null)
        {
            // The wait is written in seconds with fractions kept, so a 90.5 s wait appears as wait
            // = 90.5.
            var setTemperatureText = $"{{ setpoint = {_requestTemperatureControllerSetPoint.SetpointTemperature.ToString(CultureInfo.InvariantCulture)}, wait = {_requestTemperatureControllerSetPoint.Wait.TotalMilliseconds / 1000d} }}";
            var setTemperatureController = "temperatureController.requestedTemperature = " + setTemperatureText;
            // The same text is recorded as an input variable named temperatureController, so the
            // input variables file shows what the script received.
            await WriteInputVariableAsync("temperatureController", setTemperatureText).ConfigureAwait(false);
            sequence.AddOneLineCommand(setTemperatureController);
            sequence.AddOneLineCommand("ec.ResetSeconds()");
        }

        // Each input variable becomes a set command and an input-variables row, in dictionary
        // enumeration order.
        foreach (var (key, value) in Configuration.InputVariables)
        {
            // The key is quoted, while the value is inserted exactly as stored, without quoting or
            // escaping.
            var setVariableCommand = $"ec.SetInputVariable(\"{key}\", {value})";
            sequence.AddOneLineCommand(setVariableCommand);
            await WriteInputVariableAsync(key, value).ConfigureAwait(false);
        }
        
        sequence.AddExecuteScript(Configuration.Script);
        // The send is not awaited; its outcome is handled in the continuation, so this method
        // returns before the board has accepted the script.
        boardConnection.ExecuteCommandSequenceAsync(sequence).ContinueWith(async t =>
            {
                if (t.Exception is not null)
                {
                    // Attempt numbers start at 1, so the first failure reports (1) and the first
                    // resend's failure reports (2).
                    await LogInScriptLogAsync(
                            $"Failed sending script ({_scriptStartCounter + 1}): " + t.Exception.GetExceptionMessages().JoinByComma(),
                            "ERROR")
                        .ConfigureAwait(false);
                    await ResendScriptIfApplicableAsync(boardConnection).ConfigureAwait(false);
                }
                else
                {
                    // Only a successful send enables in-place script updates through
                    // UpdateScriptAsync.
                    _state = WorkState.InProgress;
                }
            }
        );
    }

    /// <summary>
    /// Resends while fewer than 5 resends have happened. Counter values 0 to 4 each trigger one
    /// resend, so there are at most 6 sends in total; a failure with the counter at 5 only logs an
    /// error.
    /// </summary>
    private async Task ResendScriptIfApplicableAsync(IBoardConnection boardConnection)
    {
        if (_scriptStartCounter < 5)
        {
            await LogInScriptLogAsync("Retry to send script", "WARNING").ConfigureAwait(false);
            await Task.Delay(2000).ConfigureAwait(false);
            // The phase is set to Reset before the reset, so the next InitCompletedMessage matches
            // the Reset case in HandleAsync and calls StartScriptAsync again. That path skips the
            // temperature-control wait, but StartScriptAsync still replays any stored setpoint
            // request.
            _phase = ScriptWorkPhase.Reset;
            await boardConnection.TechnicalResetAsync($"Reset before resending the script {_scriptStartCounter + 1}").ConfigureAwait(false);
            _scriptStartCounter++;
        }
        else
        {
            await LogInScriptLogAsync("The script could not be started", "ERROR").ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Replaces the stored script, then either refuses because the execution has ended, sends the
    /// script to the running board, or in any other state does nothing more; StartScriptAsync then
    /// sends the stored script when it next runs.
    /// </summary>
    public async Task UpdateScriptAsync(string commandScript, IBoardConnection boardConnection)
    {
        // The configuration is replaced even when the update is refused, so a later resend uses
        // the new script.
        Configuration = Configuration with { Script = commandScript };
        if (_state is WorkState.Finished or WorkState.Aborted or WorkState.Stopped)
        {
            await LogInScriptLogAsync("Can not update script if finished, aborted or stopped", "ERROR").ConfigureAwait(false);
        }
        else if (_state == WorkState.InProgress)
        {
            var commandSequence = SerialCommandSequence.CreateExecuteScript(commandScript);
            // The send is not awaited; a hardware error is logged through a logging call that is
            // not awaited either.
            boardConnection.ExecuteCommandSequenceAsync(commandSequence).DoNotWait(e =>
            {
                LogInScriptLogAsync("Hardware communication exception: " + e.GetExceptionMessages().JoinByComma(), "ERROR").DoNotWait(_ => { });
            });
        }
    }

    /// <summary>
    /// Logs the reason, reports an aborted end and drops the actor, so no member that tells the
    /// actor may run afterwards.
    /// </summary>
    public async Task CancelAsync(IBoardConnection boardConnection, string reason)
    {
        await LogInScriptLogAsync("Aborting script because of: " + reason, "ERROR").ConfigureAwait(false);
        await _scriptActor!.TellAsync(new ScriptEnded(Configuration, ScriptExecutionEndType.Aborted)).ConfigureAwait(false);

        ReleaseScriptActor();
    }

    private void ReleaseScriptActor()
    {
        _scriptActor = null;
    }

    /// <summary>
    /// Same sequence as CancelAsync, but logged at INFO and reported as a stopped end.
    /// </summary>
    public async Task StopAsync(IBoardConnection boardConnection, string reason)
    {
        await LogInScriptLogAsync("Stopping script because of: " + reason, "INFO").ConfigureAwait(false);
        await _scriptActor!.TellAsync(new ScriptEnded(Configuration, ScriptExecutionEndType.Stopped)).ConfigureAwait(false);
        
        ReleaseScriptActor();
    }

    /// <summary>
    /// Builds a flat key/value map of identifying data. The controller entries appear only when
    /// they are set.
    /// </summary>
    public Dictionary<string, object> GetContext()
    {
        var result = new Dictionary<string, object>
        {
            { "ScriptId", Configuration.ScriptId },
            { "ScriptName", Configuration.ScriptName },
            { "ExperimentId", Configuration.ExperimentId },
            { "ExperimentName", Configuration.ExperimentName },
            { "CellGroupId", Configuration.CellGroupId },
            { "CellGroupName", Configuration.CellGroupName }
        };

        if (Configuration.TemperatureControllerId is not null)
        {
            result["TemperatureControllerId"] = Configuration.TemperatureControllerId;
        }

        if (Configuration.TemperatureControllerName is not null)
        {
            result["TemperatureControllerName"] = Configuration.TemperatureControllerName;
        }

        if (Configuration.TemperatureControllerStartTemperature is not null)
        {
            result["TemperatureControllerStartTemperature"] = Configuration.TemperatureControllerStartTemperature;
        }

        foreach (var (key, value) in Configuration.InputVariables)
        {
            // The "v: " prefix keeps input variables apart from the fixed keys; for example, a
            // variable named ScriptId becomes "v: ScriptId".
            result["v: " + key] = value;
        }

        return result;
    }

    /// <summary>
    /// Only logs a warning; ending the execution is left to the caller.
    /// </summary>
    public async Task DiskFullWarningAsync(string reason)
    {
        await LogInScriptLogAsync("Script will be aborted soon because: " + reason, "WARNING").ConfigureAwait(false);
    }

    /// <summary>
    /// A snapshot of controller state used to decide whether a row in the current-state file is
    /// recorded. DatapointRecordRequested holds the board time of the snapshot, and
    /// DatapointRecorded holds the time it was recorded, if it was.
    /// </summary>
    private record TemperatureState(double CurrentTemperature, double? SetPoint, double? Slope, TimeSpan Wait)
    {
        /// <summary>
        /// Temperature and wait changes count at or above their threshold, while setpoint and slope
        /// changes must exceed theirs, because ThresholdExceeded uses a strict comparison.
        /// </summary>
        private const double TemperatureThreshold = 0.1;
        private const double SetPointThreshold = 0.009;
        private const double SlopeThreshold = 0.000027;
        private const double WaitThreshold = 0.1;
        private const ushort MaximumDt = 60;
        public double DatapointRecordRequested { get; init; }
        public double? DatapointRecorded { get; init; }

        /// <summary>
        /// A value appearing or disappearing always counts as a change; two nulls never do.
        /// </summary>
        private bool ThresholdExceeded(double? lastState, double? actualState, double threshold)
        {
            if (lastState.HasValue != actualState.HasValue)
                return true;
            return lastState.HasValue && actualState.HasValue && Math.Abs(lastState.Value - actualState.Value) > threshold;
        }

        /// <summary>
        /// Called on the last recorded state with the new one. For example, temperatures of 25.00
        /// and 25.10 differ by 0.1, which is at least 0.1, so the new state is recorded; setpoints
        /// of 25.000 and 25.010 differ by 0.01, which exceeds 0.009, so it is recorded too.
        /// </summary>
        public bool ThresholdExceededComparedTo(TemperatureState actualState)
        {
            if (Math.Abs(CurrentTemperature - actualState.CurrentTemperature) >= TemperatureThreshold)
                return true;

            if (ThresholdExceeded(SetPoint, actualState.SetPoint, SetPointThreshold))
                return true;

            if (Math.Abs(Wait.TotalSeconds - actualState.Wait.TotalSeconds) >= WaitThreshold)
                return true;

            if (ThresholdExceeded(Slope, actualState.Slope, SlopeThreshold))
                return true;

            // Forces a row when the last recording is over 60 s old in board time. A state
            // recorded at t=100 and a new state at t=161 give 61 > 60, so the new state is
            // recorded.
            return DatapointRecorded is not null && actualState.DatapointRecordRequested - DatapointRecorded.Value > MaximumDt;
        }
    }

    /// <summary>
    /// StartedWaitOn and IsDoneWaiting are mutated in place by
    /// CalculateIsDoneWaitingForTemperatureAsync; replacing the request resets both.
    /// </summary>
    private record ScriptTemperatureRequest(double SetpointTemperature, double? MaximumSlope, TimeSpan Wait)
    {
        public DateTimeOffset? StartedWaitOn { get; set; }
        public bool IsDoneWaiting { get; set; }
    }

    /// <summary>
    /// Entry point for controller readings. It is ignored in Init, updates the wait state, and then
    /// either gates the script start (TemperatureControl) or writes the state and forwards it to
    /// the running script.
    /// </summary>
    public async Task SetCurrentTemperatureControllerStateAsync(IBoardConnection board, double? setPointTemperature, double currentTemperature, double? slope)
    {
        if (_phase is ScriptWorkPhase.Init)
            return;

        await CalculateIsDoneWaitingForTemperatureAsync(setPointTemperature, currentTemperature).ConfigureAwait(false);

        double? remainingWaitInSeconds = null;
        // The remaining wait is whole seconds, rounded down. A 600 s wait started 590.4 s ago
        // leaves 9.6, which becomes 9; zero or less becomes null, so the Wait Until column is
        // written empty.
        if (_requestTemperatureControllerSetPoint?.StartedWaitOn is { } startedWaitOn)
        {
            remainingWaitInSeconds = Math.Floor((startedWaitOn + _requestTemperatureControllerSetPoint.Wait - DateTimeOffset.Now).TotalSeconds);
            if (remainingWaitInSeconds <= 0)
                remainingWaitInSeconds = null;
        }

        // The TemperatureControl phase writes every reading to the wait file. All other phases go
        // through the threshold filter and also forward the state to the script.
        if (_phase is ScriptWorkPhase.TemperatureControl)
        {
            await WriteClimatePhaseCurrentStateForTemperatureControllerSetPointAsync(setPointTemperature, currentTemperature, _requestTemperatureControllerSetPoint?.IsDoneWaiting ?? false, remainingWaitInSeconds).ConfigureAwait(false);
            await SetCurrentTemperatureControllerStateInTemperatureControlPhaseAsync(board, setPointTemperature, _requestTemperatureControllerSetPoint?.IsDoneWaiting ?? false).ConfigureAwait(false);
        }
        else
        {
            await CheckWriteCurrentStateForTemperatureControllerSetPointAsync(new TemperatureState(currentTemperature, setPointTemperature, slope, _requestTemperatureControllerSetPoint?.Wait ?? TimeSpan.Zero), _requestTemperatureControllerSetPoint?.IsDoneWaiting ?? false, remainingWaitInSeconds).ConfigureAwait(false);
            await SetCurrentTemperatureControllerStateInExecutionPhaseAsync(board, setPointTemperature, _requestTemperatureControllerSetPoint?.IsDoneWaiting ?? false, currentTemperature).ConfigureAwait(false);
        }
    }
    
    /// <summary>
    /// Decides the record flag by comparing with the last recorded state. When a change is detected
    /// and the previous reading was not recorded, that previous reading is written first with the
    /// flag set, then the current one. The current reading is always written, with the flag
    /// deciding whether it is recorded.
    /// </summary>
    private async Task CheckWriteCurrentStateForTemperatureControllerSetPointAsync(TemperatureState currentState, bool temperatureStable, double? remainingWaitInSeconds)
    {
        // The snapshot is stamped with the extrapolated board time, with 0 passed as the default
        // for a non-numeric time.
        currentState = currentState with { DatapointRecordRequested = CalculateLogMessageTime.ToDoubleWithDefault(0) };
        var record = _lastRecordedTemperatureState is null || _lastRecordedTemperatureState.ThresholdExceededComparedTo(currentState);
        if (record && _desiredCurrentStateTemperature?.DatapointRecorded is null)
        {
            // On the first call the previous reading is still null, and
            // WriteCurrentStateForTemperatureControllerSetPointAsync returns without writing.
            await WriteCurrentStateForTemperatureControllerSetPointAsync(_desiredCurrentStateTemperature, temperatureStable, remainingWaitInSeconds, record).ConfigureAwait(false);
        }

        // The current reading becomes the previous one for the next call before it is written, so
        // step 316 can mark it.
        _desiredCurrentStateTemperature = currentState;

        await WriteCurrentStateForTemperatureControllerSetPointAsync(currentState, temperatureStable, remainingWaitInSeconds, record).ConfigureAwait(false);
        if (record)
        {
            // At this point the previous reading and the current one are the same snapshot, so
            // both are marked recorded at the same time.
            _desiredCurrentStateTemperature = _desiredCurrentStateTemperature! with { DatapointRecorded = _desiredCurrentStateTemperature.DatapointRecordRequested };
            _lastRecordedTemperatureState = currentState with { DatapointRecorded = currentState.DatapointRecordRequested };
        }
    }

    /// <summary>
    /// Starts the wait when the controller reports the requested setpoint and the temperature is
    /// near it, marks the wait as done once it has elapsed, and clears the wait start whenever the
    /// reported setpoint differs. Without a request or a reported setpoint it does nothing.
    /// </summary>
    private async Task CalculateIsDoneWaitingForTemperatureAsync(double? setPointTemperature, double currentTemperature)
    {
        if (_requestTemperatureControllerSetPoint is not { } request || setPointTemperature is null)
            return;

        if (request.SetpointTemperature.IsSameTemperature(setPointTemperature.Value))
        {
            // For a request of 40 °C, a reading of 39.2 lies inside the open band from 39 to 41,
            // so the wait starts now and is logged once.
            if (request.StartedWaitOn is null && currentTemperature > request.SetpointTemperature - 1 && currentTemperature < setPointTemperature + 1)
            {
                request.StartedWaitOn = DateTimeOffset.Now;
                await LogInScriptLogAsync($"Current temperature {currentTemperature} °C is close to temperature setpoint {setPointTemperature} ±1 °C. Waiting period of {request.Wait} started at {request.StartedWaitOn.Value:g}.", "INFO").ConfigureAwait(false);
            }

            // The wait is done only strictly after start plus wait. Once set, IsDoneWaiting stays
            // set for this request.
            if (request.StartedWaitOn is { } startedWaitOn && startedWaitOn.Add(request.Wait) < DateTimeOffset.Now)
            {
                request.IsDoneWaiting = true;
            }
        }
        else
        {
            // A setpoint mismatch restarts the wait from scratch the next time the setpoint
            // matches.
            request.StartedWaitOn = null;
        }
    }

    /// <summary>
    /// Leaves TemperatureControl for the script phase once the reported setpoint matches the
    /// request and the wait has completed. Without a request it warns and starts at once, and
    /// without a reported setpoint it keeps waiting.
    /// </summary>
    private async Task SetCurrentTemperatureControllerStateInTemperatureControlPhaseAsync(IBoardConnection board, double? setPointTemperature, bool waitCompleted)
    {
        if (_requestTemperatureControllerSetPoint is { } request)
        {
            if (setPointTemperature is null)
                return;
            if (setPointTemperature.Value.IsSameTemperature(request.SetpointTemperature) && waitCompleted)
            {
                await LogInScriptLogAsync($"Temperature Setpoint {setPointTemperature} °C is set and wait has completed at " + DateTime.Now.ToString("g"), "INFO").ConfigureAwait(false);
            }
            else
            {
                return;
            }
        }
        else
        {
            await LogInScriptLogAsync("Missing start temperature for the scrip. Starting script now.", "WARNING").ConfigureAwait(false);
        }

        await GoToPhaseScriptAsync(board).ConfigureAwait(false);
    }

    /// <summary>
    /// Forwards each reading to the running script as a hidden command; nothing is sent when the
    /// controller reports no setpoint.
    /// </summary>
    private async Task SetCurrentTemperatureControllerStateInExecutionPhaseAsync(IBoardConnection board, double? setPointTemperature, bool isDoneWaiting, double currentTemperature)
    {
        if (setPointTemperature is null)
            return;
        // Numbers use invariant culture, and the boolean is lowercased from True/False, giving for
        // example ec.SetTemperatureControllerState(25, 24.93, false).
        await board.ExecuteCommandSequenceAsync(
                SerialCommandSequence.CreateHiddenOneLineCommand(
                    $"ec.SetTemperatureControllerState({setPointTemperature.Value.ToString(CultureInfo.InvariantCulture)}, {currentTemperature.ToString(CultureInfo.InvariantCulture)}, {isDoneWaiting.ToString(CultureInfo.InvariantCulture).ToLower()})"))
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Dispatches board messages by type: status messages go straight upstream,
    /// InitCompletedMessage advances the phase, and script outputs go to the file writers. Anything
    /// unrecognised is logged and then forwarded.
    /// </summary>
    public async ValueTask HandleAsync(IBoardConnection board, IBoardMessage message, Func<object, ValueTask> upstream)
    {
        switch (message)
        {
            // Passed upstream without touching this task's files or state.
            case MultiMeterMessage or BytesTransferredBoardMessage or HardwareInfoMessage or ResettedMessage or BoardStateChanged or CellInsertionStateMessage or CellInfoMessage:
                await upstream(message).ConfigureAwait(false);
                return;
            // This guarded case must stay above the plain Init case, because the switch takes the
            // first match; otherwise a start temperature would be skipped.
            case InitCompletedMessage when _phase == ScriptWorkPhase.Init && Configuration is { TemperatureControllerStartTemperature: { } startTemperature, TemperatureControllerId: not null }:
            {
                _phase = ScriptWorkPhase.TemperatureControl;
                // The configured wait is in minutes and converted to seconds, so 15 minutes
                // becomes 900 s; no slope limit is requested.
                await RequestNewTemperatureControllerSetPointAsync(startTemperature.StartTemperature, null, startTemperature.WaitInMinutes * 60).ConfigureAwait(false);

                break;
            }
            case InitCompletedMessage when _phase == ScriptWorkPhase.Init:
                await GoToPhaseScriptAsync(board).ConfigureAwait(false);
                break;
            // Reached after ResendScriptIfApplicableAsync resets the board; it sends the script
            // again.
            case InitCompletedMessage when _phase == ScriptWorkPhase.Reset:
                await GoToPhaseScriptAsync(board).ConfigureAwait(false);
                break;
            // InitCompletedMessage in any other phase is ignored here.
            case ScriptMemoryAllocatedMessage or ScriptReceivedMessage or InitCompletedMessage or PGStatChangedMessage:
                break;
            case CustomExceptionMessage customException:
                await LogInScriptLogAsync("Hardware communication exception: " + customException.Reason.Messages.Select(i => i.Message).JoinByComma(), "ERROR").ConfigureAwait(false);
                break;
            case ScriptProgressMessage progressMessage:
                await HandleProgressAsync(progressMessage).ConfigureAwait(false);
                break;
            case TextMessageMessage textMessageMessage:
                await HandleLogMessageAsync(textMessageMessage).ConfigureAwait(false);
                break;
            case OutputHeaderMessage outputHeader:
                await _scriptActor!.TellAsync(new ScriptFileHeader(Configuration, outputHeader.File, outputHeader.FieldListType)).ConfigureAwait(false);
                break;
            case TemperatureRequestMessage temperatureRequest:
                // A temperature request without an assigned controller cannot be served, so the
                // script is told to abort.
                if (Configuration is { TemperatureControllerId: null })
                {
                    await LogInScriptLogAsync($"No temperature controller is assigned to channel \"SN-{temperatureRequest.ChannelTag.TesterSerialNumber}\"",
                        "ERROR").ConfigureAwait(false);
                    await board.ExecuteCommandSequenceAsync(SerialCommandSequence.CreateOneLineCommand("ec.SetScriptExecutionState(\"Aborted\")")).ConfigureAwait(false);
                }
                else
                {
                    // A missing wait becomes 0 seconds.
                    await RequestNewTemperatureControllerSetPointAsync(temperatureRequest.Temperature, temperatureRequest.MaximumSlope, temperatureRequest.Wait.GetValueOrDefault()).ConfigureAwait(false);
                }

                break;
            case PassVariableMessage passVariable:
                await PassVariableAsync(passVariable.Key, passVariable.Value).ConfigureAwait(false);
                break;
            case OutputDataMessage outputData:
                await HandleDataMessageAsync(outputData).ConfigureAwait(false);
                break;
            case ScriptExecutionStateMessage scriptState:
                await HandleScriptExecutionStateAsync(upstream, scriptState).ConfigureAwait(false);
                break;
            default:
                await LogInScriptLogAsync("Received unknown board message: " + message.GetType().Name, "WARNING").ConfigureAwait(false);
                await upstream(message).ConfigureAwait(false);
                break;
        }
    }

    /// <summary>
    /// Stores the request (which also resets the wait state), writes a request row and logs it.
    /// </summary>
    private async Task RequestNewTemperatureControllerSetPointAsync(double temperature, double? maximumSlope, double waitInSeconds)
    {
        _requestTemperatureControllerSetPoint = new ScriptTemperatureRequest(temperature, maximumSlope, TimeSpan.FromSeconds(waitInSeconds));
        // The slope part appears in the log line only when a slope limit was given.
        var slopeString = maximumSlope is null ? null : $", slope: {maximumSlope} °C/s";
        await WriteRequestForTemperatureControllerSetPointAsync(temperature, maximumSlope, waitInSeconds).ConfigureAwait(false);
        await LogInScriptLogAsync($"Requested temperature {temperature} °C" + slopeString + " on " + DateTime.Now.ToString("g"), "INFO").ConfigureAwait(false);
    }

    private async Task PassVariableAsync(string key, string value)
    {
        await WriteOutputVariableAsync(key, value).ConfigureAwait(false);
        await LogInScriptLogAsync("Passed variable " + key + " = " + value, "INFO").ConfigureAwait(false);
    }

    /// <summary>
    /// The phase is set before sending, so readings that arrive during the send already take the
    /// execution-phase path.
    /// </summary>
    private async Task GoToPhaseScriptAsync(IBoardConnection board)
    {
        _phase = ScriptWorkPhase.Script;
        await StartScriptAsync(board).ConfigureAwait(false);
    }

    /// <summary>
    /// Maps the board's execution state text. Init and Running change nothing, Paused and Resumed
    /// are forwarded to the actor, and Finished, Aborted and any unknown text end the work and drop
    /// the actor.
    /// </summary>
    private async Task HandleScriptExecutionStateAsync(Func<object, ValueTask> upstream, ScriptExecutionStateMessage scriptState)
    {
        switch (scriptState.ExecutionState)
        {
            case "Init" or "Running":
                break;
            case "Paused":
                await _scriptActor!.TellAsync(new ScriptPaused(Configuration)).ConfigureAwait(false);
                break;
            case "Resumed":
                await _scriptActor!.TellAsync(new ScriptResumed(Configuration)).ConfigureAwait(false);
                break;
            case "Finished":
                _state = WorkState.Finished;
                await _scriptActor!.TellAsync(new ScriptEnded(Configuration, ScriptExecutionEndType.Finished)).ConfigureAwait(false);
                await upstream(new WorkFinished()).ConfigureAwait(false);

                ReleaseScriptActor();
                break;
            case "Aborted":
                _state = WorkState.Aborted;
                await _scriptActor!.TellAsync(new ScriptEnded(Configuration, ScriptExecutionEndType.Aborted)).ConfigureAwait(false);
                await upstream(new WorkFinished()).ConfigureAwait(false);

                ReleaseScriptActor();
                break;
            // Unrecognised state text is treated as an abort, after an ERROR line naming it.
            default:
                await LogInScriptLogAsync("Received unknown script execution state: " + scriptState.ExecutionState, "ERROR").ConfigureAwait(false);
                _state = WorkState.Aborted;
                await _scriptActor!.TellAsync(new ScriptEnded(Configuration, ScriptExecutionEndType.Aborted)).ConfigureAwait(false);
                await upstream(new WorkFinished()).ConfigureAwait(false);

                ReleaseScriptActor();
                break;
        }
    }

    /// <summary>
    /// Row columns match CreateTemperatureControllerRequestFieldList: time, setpoint, slope (empty
    /// when null) and wait in seconds.
    /// </summary>
    private async Task WriteRequestForTemperatureControllerSetPointAsync(double temperature, double? maximumSlope, double waitInSeconds)
    {
        await _scriptActor!.TellAsync(
            new ScriptFileData(
                Configuration.ScriptExecutionId,
                TemperatureControllerRequestFileName,
                new[]
                {
                    CalculateLogMessageTime,
                    temperature.ToString(CultureInfo.InvariantCulture),
                    maximumSlope?.ToString(CultureInfo.InvariantCulture) ?? "",
                    waitInSeconds.ToString(CultureInfo.InvariantCulture)
                },
                true)).ConfigureAwait(false);
    }

    /// <summary>
    /// Columns match CreateTemperatureControllerCurrentFieldList. Wait Until is the local time plus
    /// the remaining seconds in round-trip format, and the last column is 1 when the wait is done.
    /// The record flag is passed through from the threshold decision.
    /// </summary>
    private async Task WriteCurrentStateForTemperatureControllerSetPointAsync(TemperatureState currentState, bool temperatureStable, double? remainingWaitInSeconds, bool record)
    {
        if (currentState is null)
        {
            return;
        }

        await _scriptActor!.TellAsync(
            new ScriptFileData(
                Configuration.ScriptExecutionId,
                TemperatureControllerCurrentFileName,
                new[]
                {
                    currentState.DatapointRecordRequested.ToString(CultureInfo.InvariantCulture),
                    currentState.SetPoint is null ? "" : currentState.SetPoint.Value.ToString(CultureInfo.InvariantCulture),
                    currentState.Slope is null ? "" : currentState.Slope.Value.ToString(CultureInfo.InvariantCulture),
                    currentState.CurrentTemperature.ToString(CultureInfo.InvariantCulture),
                    remainingWaitInSeconds is null ? "" : DateTimeOffset.Now.AddSeconds(remainingWaitInSeconds.Value).ToString("o"),
                    temperatureStable ? "1" : "0"
                },
                record)).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Columns match CreateTemperatureControllerClimatePhaseCurrentFieldList. Every reading during
    /// the TemperatureControl phase is written with the flag set.
    /// </summary>
    private async Task WriteClimatePhaseCurrentStateForTemperatureControllerSetPointAsync(double? setPointTemperature, double currentTemperature, bool temperatureStable, double? remainingWaitInSeconds)
    {
        await _scriptActor!.TellAsync(
            new ScriptFileData(
                Configuration.ScriptExecutionId,
                TemperatureControllerCurrentWaitFileName,
                new[]
                {
                    CalculateLogMessageTime,
                    setPointTemperature is null ? "" : setPointTemperature.Value.ToString(CultureInfo.InvariantCulture),
                    currentTemperature.ToString(CultureInfo.InvariantCulture),
                    remainingWaitInSeconds is null ? "" : DateTimeOffset.Now.AddSeconds(remainingWaitInSeconds.Value).ToString("o"),
                    temperatureStable ? "1" : "0"
                },
                true)).ConfigureAwait(false);
    }

    /// <summary>
    /// Output and input variable rows share one layout: extrapolated time, key, value.
    /// </summary>
    private async Task WriteOutputVariableAsync(string key, string value)
    {
        await _scriptActor!.TellAsync(
            new ScriptFileData(
                Configuration.ScriptExecutionId,
                OutputVariablesFileName,
                new[]
                {
                    CalculateLogMessageTime, key, value
                },
                true)).ConfigureAwait(false);
    }

    private async Task WriteInputVariableAsync(string key, string value)
    {
        await _scriptActor!.TellAsync(
            new ScriptFileData(
                Configuration.ScriptExecutionId,
                InputVariablesFileName,
                new[]
                {
                    CalculateLogMessageTime, key, value
                },
                true)).ConfigureAwait(false);
    }

    /// <summary>
    /// Progress rows use the board's own time and count, trimmed, and pass false as the flag,
    /// unlike most other rows here.
    /// </summary>
    private async Task HandleProgressAsync(ScriptProgressMessage progressMessage)
    {
        // The "#" format rounds to a whole number, so 42.6 becomes "43", and 0 yields an empty
        // string.
        await _scriptActor!.TellAsync(new ScriptFileData(Configuration.ScriptExecutionId, ProgressFileName,
            new[]
            {
                progressMessage.Time.Trim(),
                progressMessage.MsgCount.Trim(),
                progressMessage.Percent.ToString("#"),
                progressMessage.Step.ToString(),
                progressMessage.Cycle.ToString()
            }, false)).ConfigureAwait(false);
    }

    /// <summary>
    /// Writes one board data row to the file the board names. The row is dropped when the rate
    /// limiter refuses it or when the actor does not accept it; both cases share one drop counter.
    /// </summary>
    private async Task HandleDataMessageAsync(OutputDataMessage outputData)
    {
        // The board time is taken before the rate check, so even dropped data messages advance the
        // clock used by other rows.
        LastLogOrDataMessageTime = outputData.Time.Trim();
        
        if (!_dataRateLimiter.TryConsume())
        {
            // The "Starting" line is logged only while the counter is 0; after 2500 drops there
            // has been one such line and two "Dropped total" warnings.
            if (_droppedData == 0)
            {
                await LogInScriptLogAsync("NorraVio: Starting dropping data messages due to speed limitation of 100/s", "ERROR").ConfigureAwait(false);
            }

            _droppedData++;
            if (_droppedData % 1000 == 0)
            {
                await LogInScriptLogAsync($"NorraVio: Dropped total of {_droppedData} data messages", "WARNING").ConfigureAwait(false);
            }

            return;
        }

        // Fields are separated by the DEL character (U+007F) and each field is trimmed.
        var messageValues = outputData.Data.Split('\u007F').Select(i => i.Trim()).ToArray();
        var scriptFileData = new ScriptFileData(Configuration.ScriptExecutionId, outputData.File, messageValues, outputData.Save == 1);
        // This TellAsync overload returns false when the actor does not take the message, and that
        // is counted as a drop.
        if (!await _scriptActor!.TellAsync(scriptFileData, true).ConfigureAwait(false))
        {
            if (_droppedData == 0)
            {
                await LogInScriptLogAsync("NorraVio: Starting dropping data messages due to utilization", "ERROR").ConfigureAwait(false);
            }

            _droppedData++;
            if (_droppedData % 1000 == 0)
            {
                await LogInScriptLogAsync($"NorraVio: Dropped total of {_droppedData} data messages", "WARNING").ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Same drop handling as data messages, but with its own limiter and counter.
    /// </summary>
    private async Task HandleLogMessageAsync(TextMessageMessage textMessageMessage)
    {
        if (!_logRateLimiter.TryConsume())
        {
            if (_droppedLog == 0)
            {
                await LogInScriptLogAsync("NorraVio: Starting dropping log messages due to speed limitation of 100/s", "ERROR").ConfigureAwait(false);
            }

            _droppedLog++;
            if (_droppedLog % 1000 == 0)
            {
                await LogInScriptLogAsync($"NorraVio: Dropped total of {_droppedLog} log messages", "WARNING").ConfigureAwait(false);
            }

            return;
        }

        // Unlike data messages, a rate-limited log message does not advance the board clock,
        // because this assignment comes after the check.
        LastLogOrDataMessageTime = textMessageMessage.Time.Trim();
        // The shared index numbers board log lines and internal log lines in one sequence; the
        // index is consumed even if the actor refuses the row.
        var messageValues = new[] { textMessageMessage.Time.Trim(), _logMessageIndex++.ToString(), textMessageMessage.Severity.Trim(), textMessageMessage.Message.Trim() };
        if (!await _scriptActor!.TellAsync(new ScriptFileData(Configuration.ScriptExecutionId, ChannelLogFileName, messageValues, true), true).ConfigureAwait(false))
        {
            if (_droppedLog == 0)
            {
                await LogInScriptLogAsync("NorraVio: Starting dropping log messages due to utilization", "ERROR").ConfigureAwait(false);
            }

            _droppedLog++;
            if (_droppedLog % 1000 == 0)
            {
                await LogInScriptLogAsync($"NorraVio: Dropped total of {_droppedLog} log messages", "WARNING").ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Writes an internal line to the channel log, stamped with the extrapolated board time and the
    /// shared index. It does not go through the rate limiter and uses the TellAsync overload that
    /// returns no acceptance flag.
    /// </summary>
    private async Task LogInScriptLogAsync(string message, string severity)
    {
        string[] messageValues = [CalculateLogMessageTime, _logMessageIndex++.ToString(), severity, message];
        await _scriptActor!.TellAsync(new ScriptFileData(Configuration.ScriptExecutionId, ChannelLogFileName, messageValues, true)).ConfigureAwait(false);
    }

    /// <summary>
    /// Column order here must match the arrays built in HandleLogMessageAsync and
    /// LogInScriptLogAsync.
    /// </summary>
    private static List<HeaderFieldType> CreateLogFieldList()
    {
        return new List<HeaderFieldType>(4)
        {
            new() { Name = "t", Unit = "s", FieldType = "double" },
            new() { Name = "msgCount", Unit = "", FieldType = "integer" },
            new() { Name = "severity", Unit = " ", FieldType = "text" },
            new() { Name = "message", Unit = " ", FieldType = "text" }
        };
    }

    /// <summary>
    /// Must match the five values written by HandleProgressAsync.
    /// </summary>
    private static List<HeaderFieldType> CreateProgressFieldList()
    {
        return new List<HeaderFieldType>(5)
        {
            new() { Name = "time", Unit = "", FieldType = "double" },
            new() { Name = "msgCount", Unit = "", FieldType = "integer" },
            new() { Name = "percent", Unit = "", FieldType = "double" },
            new() { Name = "step", Unit = "", FieldType = "integer" },
            new() { Name = "cycle", Unit = "", FieldType = "integer" }
        };
    }

    /// <summary>
    /// Must match the row built in WriteRequestForTemperatureControllerSetPointAsync.
    /// </summary>
    private static List<HeaderFieldType> CreateTemperatureControllerRequestFieldList()
    {
        return new List<HeaderFieldType>(4)
        {
            new() { Name = "t", Unit = "s", FieldType = "double" },
            new() { Name = "Setpoint", Unit = "degC", FieldType = "double" },
            new() { Name = "dT/dt", Unit = "degC/s", FieldType = "double" },
            new() { Name = "Wait", Unit = "s", FieldType = "double" }
        };
    }
    
    /// <summary>
    /// Must match the six values written by WriteCurrentStateForTemperatureControllerSetPointAsync.
    /// </summary>
    private static List<HeaderFieldType> CreateTemperatureControllerCurrentFieldList()
    {
        return new List<HeaderFieldType>(6)
        {
            new() { Name = "t", Unit = "s", FieldType = "double" },
            new() { Name = "Setpoint", Unit = "degC", FieldType = "double" },
            new() { Name = "dT/dt", Unit = "degC/s", FieldType = "double" },
            new() { Name = "Current Temperature", Unit = "degC", FieldType = "double" },
            new() { Name = "Wait Until", Unit = "dt", FieldType = "text" },
            new() { Name = "Is Done Waiting", Unit = "", FieldType = "integer" }
        };
    }
    
    /// <summary>
    /// Must match the five values written by
    /// WriteClimatePhaseCurrentStateForTemperatureControllerSetPointAsync.
    /// </summary>
    private static List<HeaderFieldType> CreateTemperatureControllerClimatePhaseCurrentFieldList()
    {
        return new List<HeaderFieldType>(5)
        {
            new() { Name = "t_wait", Unit = "s", FieldType = "double" },
            new() { Name = "Setpoint", Unit = "degC", FieldType = "double" },
            new() { Name = "Current Temperature", Unit = "degC", FieldType = "double" },
            new() { Name = "Wait Until", Unit = "dt", FieldType = "text" },
            new() { Name = "Is Done Waiting", Unit = "", FieldType = "integer" }
        };
    }
    
    /// <summary>
    /// Must match the rows written by WriteOutputVariableAsync.
    /// </summary>
    private static List<HeaderFieldType> CreateOutputVariablesFieldList()
    {
        return new List<HeaderFieldType>(3)
        {
            new() { Name = "t", Unit = "s", FieldType = "double" },
            new() { Name = "Key", Unit = "", FieldType = "text" },
            new() { Name = "Value", Unit = "", FieldType = "text" }
        };
    }
    
    /// <summary>
    /// Must match the rows written by WriteInputVariableAsync.
    /// </summary>
    private static List<HeaderFieldType> CreateInputVariablesFieldList()
    {
        return new List<HeaderFieldType>(3)
        {
            new() { Name = "t", Unit = "s", FieldType = "double" },
            new() { Name = "Key", Unit = "", FieldType = "text" },
            new() { Name = "Value", Unit = "", FieldType = "text" }
        };
    }
}
