/*
 * Acts as the controller's central actor. It keeps the in-memory model of channels, boards, cells,
 * temperature controllers, coupled servers and the embedded computer, and pushes that model to
 * connected observers as DTOs. Board and temperature-controller collections, timers and external
 * commands all reach it as messages, each handled by an ActorHandler method that updates State.
 * Changes are published in two ways: a full snapshot sent at once through
 * SendCompleteStateNowAsync, or a deferred flag that the one-second timer flushes. Temperature
 * controllers are bound to channels either as fixed bindings, recomputed from IsFixedTo, or
 * manually by command. Script work is tracked per channel through WorkStatusQueued and
 * WorkStatusChanged.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using NorraVio.Board;
using NorraVio.Board.Enums;
using NorraVio.Board.Extensions;
using NorraVio.Board.Messages;
using NorraVio.Core;
using NorraVio.Core.Actors;
using NorraVio.Core.Extensions;
using NorraVio.Core.Guids;
using NorraVio.Core.Message;
using NorraVio.Core.Observers;
using NorraVio.Core.Serialization;
using NorraVio.Device.Commands;
using NorraVio.Device.Extensions;
using NorraVio.Device.Messages.Messages;
using NorraVio.Device.Messages.Requests;
using NorraVio.Device.Settings;
using NorraVio.Device.State;
using NorraVio.Hardware;
using NorraVio.Hardware.Commands;
using NorraVio.Hardware.Extensions;
using NorraVio.Scripts.Factories;
using NorraVio.Scripts.Work;
using NorraVio.Server.Messages;
using NorraVio.Worker;
using NorraVio.Worker.Extensions;
using NorraVio.Worker.Messages;
using NorraVio.Worker.Work.Base;
using Microsoft.Extensions.Logging;
using WorkState = NorraVio.Device.State.WorkState;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Device;

public class ControllerActor : Actor
{
 private readonly IBoardCollection _boardCollection;
 private readonly ITemperatureControllerCollection _temperatureControllerCollection;
 private readonly ILogger<ControllerActor> _logger;
 private readonly IScriptWorkFactory _scriptWorkFactory;
 /// <summary>
 /// Keyed by technical observer name or by server network connection id; both kinds share this
 /// dictionary. SendAsync sends every DTO to each value, so any observer registered here receives
 /// all pushes.
 /// </summary>
 private readonly Dictionary<string, IDeviceObserver> _deviceObservers = new();
 /// <summary>
 /// Holds the three timer subscriptions and the two collection message subscriptions; OnDispose
 /// releases them all together.
 /// </summary>
 private readonly System.Reactive.Disposables.CompositeDisposable _disposable = new();
 /// <summary>
 /// The whole mutable model. Handlers change it in place and CreateCompleteStateDto copies it into
 /// DTO arrays.
 /// </summary>
 private ControllerState State { get; } = new ();
 /// <summary>
 /// Percent thresholds compared with HDD utilisation scaled by 100 and truncated. A reading of 90
 /// to 94 takes the warning path; 95 and above takes the error path.
 /// </summary>
 private const int DiskFullWarringThreshold = 90;
 private const int DiskFullErrorThreshold = 95;

 public ControllerActor(ILogger<ControllerActor> logger, IBoardCollection boardCollection,
  ITemperatureControllerCollection temperatureControllerCollection, ISimulatedChannelsSettings simulatedChannelsSettings,
  ISimulatedChamberSettings simulatedChamberSettings, IScriptWorkFactory scriptWorkFactory) : base(logger)
 {
  _logger = logger;
  _boardCollection = boardCollection;
  _temperatureControllerCollection = temperatureControllerCollection;
  _scriptWorkFactory = scriptWorkFactory;
  // The timers only post private messages to the actor, so the real work runs as a handler. The 1
  // s tick flushes deferred state and steps simulated chambers, the 2 s tick pushes channel byte
  // rates, and the 5 s tick pushes chamber temperatures. Failures are logged under the given name.
  System.Reactive.Linq.Observable.Interval(TimeSpan.FromSeconds(1)).SelectTryAsync(async _ =>
  {
   await TellAsync(new SendStateMessageTime()).ConfigureAwait(false);
  }).SubscribeResult(_logger,"Send state timer").DisposeWith(_disposable);
  System.Reactive.Linq.Observable.Interval(TimeSpan.FromSeconds(2)).SelectTryAsync(async _ =>
  {
   await TellAsync(new SendChannelUtilizationChanged()).ConfigureAwait(false);
  }).SubscribeResult(_logger,"Send channel utilization timer").DisposeWith(_disposable);
  System.Reactive.Linq.Observable.Interval(TimeSpan.FromSeconds(5)).SelectTryAsync(async _ =>
  {
   await TellAsync(new TellDeviceUtilizationAndStats()).ConfigureAwait(false);
  }).SubscribeResult(_logger,"Send device stats").DisposeWith(_disposable); ;
  // Each board message is forwarded to the actor one by one and the numeric result is discarded.
  // An error in the stream goes to OnException, and under Rx rules it ends the subscription.
  _boardCollection.Messages.ExecuteAsync(async i =>
  {
   await TellAsync(i).ConfigureAwait(false);
   return 0;
  }).Subscribe(_ =>
  {
  }, e =>
  {
   OnException("Receiving board commands failed", e);
  }).DisposeWith(_disposable);
  _temperatureControllerCollection.Messages.ExecuteAsync(async i =>
  {
   await TellAsync(i).ConfigureAwait(false);
   return 0;
  }).Subscribe(_ =>
  {
  }, e =>
  {
   OnException("Receiving temperature controller commands failed", e);
  }).DisposeWith(_disposable);
  // Channels are told before chambers. CreateSimulatedChambers binds fixed channels found by name
  // among channels already in State, and CreateSimulatedChannels binds to chambers already
  // present, so a binding is made whichever of the two runs first.
  Tell(new CreateSimulatedChannels(simulatedChannelsSettings.StartWithIndex, simulatedChannelsSettings.Count));
  Tell(new CreateSimulatedChambers(simulatedChamberSettings.TemperatureControllers ?? Array.Empty<SimulatedTemperatureController>()));
 }

 [ActorHandler]
 private async Task HandleAsync(HardwareInfoMessage message)
 {
  // GetChannel throws when the channel is not registered. Missing fields are replaced by fallback
  // text, so a board or firmware entry is always built.
  var channel = GetChannel(message.ChannelTag!.Id);
  var newBoard = new BoardState(message.BoardType.ToBoardTypeEnum(), message.BoardRevMajor ?? "FirmwareVersion not decodable", message.BoardId ?? "BoardId missing", message.BoardSN??"");
  var newFirmware = new FirmwareState(message.FirmwareVersion ?? "FirmwareVersion not decodable", message.FirmwareDate ?? "Date not decodable");

  // Assignments and the deferred send happen only when the board or firmware value differs from
  // what is stored.
  if (channel.Board != newBoard || channel.Firmware != newFirmware)
  {
   channel.Board = newBoard;
   channel.Firmware = newFirmware;
   await SendStateToServerSoonAsync().ConfigureAwait(false);
  }
 }

 [ActorHandler]
 private async Task HandleAsync(BoardStateChanged message)
 {
  var channel = GetChannel(message.ChannelTag.Id);

  // Only a change in state or description marks the state for the next timer flush.
  if (channel.State != message.State || channel.StateDescription != message.StateDescription)
  {
   channel.State = message.State;
   channel.StateDescription = message.StateDescription;
   await SendStateToServerSoonAsync().ConfigureAwait(false);
  }

  // This runs on every message for a connected X8 board, even an unchanged one, so the board's
  // display is refreshed with the current hostname and IP.
  if (channel.State == BoardConnectionStates.Connected && channel.Board.Type == BoardTypeEnum.X8Board)
  {
   SetDisplay();
  }
 }
 
 [ActorHandler]
 private async Task HandleAsync(StateDescriptionChangedMessage message)
 {
  // Uses the indexer directly rather than GetChannel, so an unknown channel fails without the "not
  // found" message.
  var channel = State.Channels[message.ChannelTag.Id];
  
  if (channel.StateDescription != message.StateDescription)
  {
   channel.StateDescription = message.StateDescription;
   await SendStateToServerSoonAsync().ConfigureAwait(false);
  }
 }

 [ActorHandler]
 private async Task HandleAsync(BoardConnectionDetectedMessage message)
 {
  // A channel id that is already registered throws, so a channel is never added twice and its
  // existing state is not overwritten.
  if (State.Channels.ContainsKey(message.ChannelTag.Id))
  {
   throw new ArgumentException($"Channel with id {message.ChannelTag.Id} already present");
  }

  // The tester type is decided only by the first detected channel; later detections leave it
  // unchanged.
  if (State.TesterType == TesterType.NotIdentified)
  {
   if (message.ChannelTag.IsXController())
   {
    State.TesterType = TesterType.X8;

   }
   else
   {
    State.TesterType = TesterType.I16;
   }
  }

  // The channel is put into State before its board is started, so messages from the new board find
  // it. TechnicalName joins Description and SerialNumberShort, e.g. "X" and "12" give "X-12".
  State.Channels[message.ChannelTag.Id] = new ChannelState(message.ChannelTag)
  {
   Name = message.ChannelTag.GenerateChannelName() ,
   TechnicalName = message.ChannelTag.Description + "-" + message.ChannelTag.SerialNumberShort
  };
  // Fixed bindings are then recomputed because the new channel's name may match a chamber. After
  // that a full state is sent at once.
  await _boardCollection.CreateAndStartAsync(message.ChannelTag).ConfigureAwait(false);
  await SetFixedTemperatureControllersAsync().ConfigureAwait(false); ;
  await SendCompleteStateNowAsync().ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(BoardConnectionRemovedMessage message)
 {
  // All tags under the removed device path are handled. Each removal starts after a one-second
  // delay and is not awaited, so the state sent below can still list these channels. They leave
  // State when BoardRemovedFromCollection arrives.
  var tags = _boardCollection.GetChannelTags(message.DevPath);
  foreach (var channelTag in tags)
  {
   await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
#pragma warning disable 4014
   _boardCollection.RemoveAsync(channelTag).DoNotWait(_logger,"Remove connection");
#pragma warning restore 4014
  }

  await SendCompleteStateNowAsync().ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(BoardRemovedFromCollection arg)
 {
  // This is where a channel actually leaves State; the full state is sent at once.
  State.Channels.Remove(arg.ChannelTag.Id);
  await SendCompleteStateNowAsync().ConfigureAwait(false);
 }

 [ActorHandler]
 private Task HandleAsync(BytesTransferredBoardMessage message)
 {
  // Byte counts accumulate in the channel's Rx and Tx. They are read every 2 s by the utilisation
  // tick and in full snapshots.
  var channel = this.State.Channels[message.ChannelTag.Id];
  if (message.IsReceive)
  {
   channel.Rx.Add(message.BytesTransferred);
  }
  else
  {
   channel.Tx.Add(message.BytesTransferred);
  }
  return Task.CompletedTask;
 }

 /// <summary>
 /// Private messages the actor posts to itself from timers and from the constructor.
 /// </summary>
 private record SendChannelUtilizationChanged;
 private record TellDeviceUtilizationAndStats;
 private record CreateSimulatedChannels(int StartWithIndex, int Count);
 private record CreateSimulatedChambers(SimulatedTemperatureController[] TemperatureControllers);

 [ActorHandler]
 private async Task HandleAsync(SendChannelUtilizationChanged c)
 {
  // Sends one DTO per channel, so nothing is sent when there are no channels. Averages come from
  // each counter's sliding window at the moment of the tick.
  foreach (var channelState in this.State.Channels.Values)
  {
   var dto = new ControllerChannelUtilizationChangedDto
   {
    ChannelId = channelState.ChannelTag.Id,
    RxAvg = channelState.Rx.GetSlidingWindowsAvgPerSecond(),
    RxSum = channelState.Rx.Sum,
    TxAvg = channelState.Tx.GetSlidingWindowsAvgPerSecond(),
    TxSum = channelState.Tx.Sum,
   };
   await SendAsync(dto).ConfigureAwait(false);
  }
 }

 [ActorHandler]
 private Task HandleAsync(CustomExceptionMessage message)
 {
  _logger.LogError("Custom exception in controller actor: {Message}",message.Serialize());
  return Task.CompletedTask;
 }

 [ActorHandler]
 private Task<bool> HandleAsync(ManuallyAssignCellInformation message)
 {
  // The checks run in order: a cell is present, it is not a pat button, and the channel has no
  // work. Each failed check throws before anything changes.
  var channel = this.State.Channels[message.ChannelId];
  if (channel.Cell == null)
  {
   throw new Exception("Cell missing");
  }
  if (channel.Cell.IsPatButton == true)
  {
   throw new Exception("Cell with Pat Button cant be manually assigned a tag");
  }
  if (channel.Work.Any())
  {
   throw new Exception("Channel is busy. Wait for scripts etc. to stop first");
  }
  // The false flag and null fields match a cell without EEPROM content, as GetNewCell builds.
  // Assigning the same tag again changes nothing.
  if (channel.Cell.Tag != message.CellTag)
  {
   channel.Cell = new CellState(false, message.CellTag,null,null,null); 
   RequestSendState();
  }
  return Task.FromResult(true);
 }
 
 [ActorHandler]
 private async Task<bool> HandleAsync(ManuallyAssignTemperatureControllerToChannel message)
 {
  // The channel must be idle, and a binding marked IsFixed cannot be replaced by hand.
  var channel = this.State.Channels[message.ChannelId];
  
  if (channel.Work.Any())
  {
   throw new Exception("Channel is busy. Wait for scripts etc. to stop first");
  }

  if (channel.TemperatureController?.IsFixed == true)
  {
   throw new Exception("Another channel has a fixed binding to this channel");
  }

  // A channel with no controller compares as a null id, so any message id counts as a change.
  // Re-sending the current id is a no-op; otherwise a full state goes out at once.
  if (channel.TemperatureController?.TemperatureControllerId != message.TemperatureControllerId)
  {
   channel.TemperatureController = new ChamberInChannelState()
   {
    TemperatureControllerId = message.TemperatureControllerId,
    TemperatureControllerName = message.TemperatureControllerName,
    IsFixed = false,
   };
   await SendCompleteStateNowAsync().ConfigureAwait(false); 
  }

  return true;
 }

 [ActorHandler]
 private async Task<bool> HandleAsync(ManuallyUnassignTemperatureControllerToChannel message)
 {
  var channel = this.State.Channels[message.ChannelId];
  
  if (channel.Work.Any())
  {
   throw new Exception("Channel is busy. Wait for scripts etc. to stop first");
  }
  
  if (channel.TemperatureController?.IsFixed == true)
  {
   throw new Exception("Another channel has a fixed binding to this channel");
  }

  // Clearing a channel that already has no controller sends nothing, but the call still returns
  // true.
  if (channel.TemperatureController != null)
  {
   channel.TemperatureController = null;
   await SendCompleteStateNowAsync().ConfigureAwait(false); 
  }

  return true;
 }


 [ActorHandler]
 private Task HandleAsync(CellInsertionStateMessage c)
 {
  // Insertion state is ignored here; cell presence is derived from CellInfoMessage instead.
  return Task.CompletedTask;
 }

 [ActorHandler]
 private async Task HandleAsync(CellInfoMessage message)
 {
  // Reacts when the inserted flag or the cell tag differs from State. On removal the cell is kept
  // in LastCell, so re-inserting an equal cell keeps running work. Example: A removed gives
  // LastCell=A; A re-inserted equals LastCell, no cancel; B inserted instead cancels with "Cell
  // was replaced".
  var channel = GetChannel(message.ChannelTag.Id);
  if (channel.IsCellInserted() != message.IsCellInserted() || channel.Cell?.Tag != message.GetCellTag())
  {
   if (message.IsCellInserted())
   {
    channel.Cell = GetNewCell(message, channel);
    if (channel.LastCell != null && !channel.Cell.Equals(channel.LastCell))
    {
     await CancelWorkAndSendCellRemoveAsync(channel, "Cell was replaced").ConfigureAwait(false);
    }

    channel.LastCell = null;
    RequestSendState();
   }
   else
   {
    channel.LastCell = channel.Cell;
    channel.Cell = null;
    RequestSendState();
   }
  }
 }

 public CellState GetNewCell(CellInfoMessage message, ChannelState channel)
 {
  // A cell whose EEPROM content has a non-blank Id is rebuilt from that content. Without one, the
  // method falls back in order: the current tag if it is not a pat button, then LastCell if it is
  // explicitly not a pat button, then an empty cell.
  var content = message.ToEepromContent();
  if (string.IsNullOrWhiteSpace(content?.Id))
  {
   // Keeps a manually assigned tag across a reread that yields no EEPROM id.
   if (channel.Cell?.Tag != null && channel.Cell?.IsPatButton != true)
   {
    //we had a cell before and its no pat button (we keep pat buttons as state)
    return new CellState(false, channel.Cell.Tag,null,null,null);
   }
   // IsPatButton == false excludes both true and null, so only a cell known not to be a pat button
   // is reused.
   if (channel.LastCell?.IsPatButton == false)
   {
    return channel.LastCell;
   }

   return new CellState(false, null, null, null, null);
  }

  return new CellState(true, content.Id, content.Va, content.T, content.V); 
 }

 private async Task CancelWorkAndSendCellRemoveAsync(ChannelState channelState, string reason)
 {
  // GetWorkerBoard uses Single, so a channel with no board or with several boards throws before
  // the reset.
  await GetWorkerBoard(channelState.ChannelTag.Id).CancelAllWorkAndResetChannelAsync(reason).ConfigureAwait(false);
  RequestSendState();
 }
 
 [ActorHandler]
 private Task HandleAsync(DeviceInfoChanged message)
 {
  // The IP lists are compared element by element in order, so a reordered list counts as a change.
  // Any difference updates all three fields, refreshes the displays and defers a state send.
  if (!this.State.EmbeddedComputer.IPs.SequenceEqual(message.IpAddresses) ||
      this.State.EmbeddedComputer.Hostname != message.Hostname || 
      this.State.EmbeddedComputer.MidevioSoftwareVersion != message.MidevioDaemonVersion)
  {
   State.EmbeddedComputer.IPs = message.IpAddresses;
   State.EmbeddedComputer.Hostname = message.Hostname;
   State.EmbeddedComputer.MidevioSoftwareVersion = message.MidevioDaemonVersion;
   SetDisplay();
   RequestSendState();
  }
  
  return Task.CompletedTask;
 }

 private void SetDisplay()
 {
  // Only connected X8 boards get the display text. The prefix is "*" when any server is connected,
  // "?" when servers exist but none is connected, and "_" when no server is coupled. Example: two
  // coupled servers, both disconnected, gives "? " followed by the hostname.
  foreach (var worker in this.State.Channels.Where(i => i.Value.Board?.Type == BoardTypeEnum.X8Board)
   .Where(i => i.Value.State == BoardConnectionStates.Connected)
   .Select(i => _boardCollection.GetWorkerBoard(i.Value.ChannelTag.Id)).ToArray())
  {
   var stars = this.State.Servers?.Any(i => i.IsConnected) == true ? "*" :
    (this.State.Servers?.Any() == true && this.State.Servers.All(i => i.IsConnected == false)) ? "?" : "_";
   worker.SetHostname(stars + " " + State.EmbeddedComputer.Hostname);
   worker.SetIP(GetIpForDisplay());
  }
 }
 
 public string GetIpForDisplay()
 {
  var nonVpnIp = this.State.EmbeddedComputer.IPs.FirstOrDefault(i => !i.StartsWith("192.168.67."));
  if (nonVpnIp is not null)
  {
   return nonVpnIp;
  }

  var ip = this.State.EmbeddedComputer.IPs.FirstOrDefault();
  if (ip is not null)
  {
   return ip;
  }
  return "No IP found";
 }

 [ActorHandler]
 private Task HandleAsync(WriteCellCalibration command)
 {
  // The command sequence is handed to the board and not awaited. GetConnection throws with the
  // channel id if no board matches.
  GetConnection(command.ChannelId).ExecuteCommandSequence(SerialCommandSequence.CreateWriteEepromCalibration(command.Configuration));
  return Task.CompletedTask;
 }
 
 [ActorHandler]
 private Task HandleAsync(WriteCellEeprom command)
 {
  GetConnection(command.ChannelId).ExecuteCommandSequence(SerialCommandSequence.CreateWriteEeprom(command.Content));
  return Task.CompletedTask;
 }

 [ActorHandler]
 private Task HandleAsync(ExecuteLuaCommand command)
 {
  // The same one-line command goes to each listed channel in turn. An unknown id throws partway,
  // after earlier channels have already received it.
  foreach (Guid channelId in command.ChannelIds)
  {
   GetConnection(channelId).ExecuteCommandSequence(SerialCommandSequence.CreateOneLineCommand(command.Script));
  }
  return Task.CompletedTask;
 }
 
 [ActorHandler]
 private Task HandleAsync(ExecuteLuaDuringScriptExecutionCommand executionCommand)
 {
  var id = executionCommand.ScriptExecutionId;
  // The channel is found through the script execution id in the work lists. The command is only
  // sent while that work is Started, not while Queued or Finished.
  var channel = GetChannelById(id);
  if (channel == null) throw new Exception($"Script {executionCommand.ScriptExecutionId} not found on any channel");
  if (channel.Value.Item2.State != WorkStateStatus.Started)
  {
   throw new Exception($"Script {executionCommand.ScriptExecutionId} is not in a state to receive lua commands");
  }
  GetWorkerBoard(channel.Value.Item1).ExecuteCommandSequence(SerialCommandSequence.CreateOneLineCommand(executionCommand.Script));
  return Task.CompletedTask;
 }
 
    
 [ActorHandler]
 private Task HandleAsync(ControllerStoppedMessage c)
 {
  return Task.CompletedTask;
 }
 
 [ActorHandler]
 private Task HandleAsync(ScriptReceivedMessage c)
 {
  return Task.CompletedTask;
 }

 protected override void OnException(object? message, Exception exception)
 {
  // Logs the message type text and its serialized content, each passed through SubstringToMax with
  // limits of 40 and 100.
  _logger.LogError(exception, "Error handling {Message} with\n-CONTENT START-\n{Content}\n-CONTENT CUT-\non controller actor",message?.ToString()?.SubstringToMax(40), message?.Serialize()?.SubstringToMax(100));
 }

 public override void OnDispose()
 {
  _disposable.Dispose();
 }

 /// <summary>
 /// Posted every second by the constructor's timer to flush deferred state.
 /// </summary>
 public record struct SendStateMessageTime;
 
 [ActorHandler]
 private async Task HandleAsync(UtilisationChanged arg)
 {
  // Both values are fractions scaled to whole percent and truncated, e.g. 0.949 becomes 94. The
  // previous value is captured before State is overwritten.
  var hddBefore = (int)(100 * this.State.EmbeddedComputer.Utilization.HddUtilisation);
  var hddNow = (int)(100 * arg.HddUtilisation);
  
  this.State.EmbeddedComputer.Utilization.CpuUtilisation = arg.CpuUtilisation;
  this.State.EmbeddedComputer.Utilization.RamUtilisation = arg.RamUtilisation;
  this.State.EmbeddedComputer.Utilization.HddUtilisation = arg.HddUtilisation;
  this.State.EmbeddedComputer.Utilization.CpuTemperature = arg.CpuTemperature;
  this.State.EmbeddedComputer.Utilization.UpdatedOn = DateTimeOffset.Now;
  this.State.EmbeddedComputer.Statistics = arg.Statistics;

  var dto = new UtilisationChangedDto
  {
   CpuTemperature = arg.CpuTemperature,
   CpuUtilisation = arg.CpuUtilisation,
   RamUtilisation = arg.RamUtilisation,
   HddUtilisation = arg.HddUtilisation,
   UpdatedOn = this.State.EmbeddedComputer.Utilization.UpdatedOn,
  };
  // Utilisation is pushed to observers at once, separately from the deferred full state.
  await SendAsync(dto).ConfigureAwait(false);
  await CheckDiskAsync(hddBefore, hddNow, "Disk is almost full on PAT-Tester").ConfigureAwait(false);
 }

 private async Task CheckDiskAsync(int beforeInPercent, int afterInPercent, string errorMessage)
 {
  // Boards are told only while usage is rising. Examples: 94 to 95 takes the error path, 95 to 96
  // takes it again, 96 to 96 does nothing, and 89 to 91 warns. The warning path passes true as the
  // second argument.
  if (afterInPercent >= DiskFullErrorThreshold && afterInPercent>beforeInPercent)
  {
   foreach (var workerBoard in _boardCollection.GetConnections())
   {
    await workerBoard.SendDiskFullAndCancelIfNeededAsync(errorMessage).ConfigureAwait(false);
   }
  }
  //we’re getting to critical values and show a warning
  else if (afterInPercent >= DiskFullWarringThreshold && afterInPercent > beforeInPercent)
  {
   foreach (var workerBoard in _boardCollection.GetConnections())
   {
    await workerBoard.SendDiskFullAndCancelIfNeededAsync(errorMessage, true).ConfigureAwait(false);
   }
  }
 }
 

 [ActorHandler]
 private async Task HandleAsync(MultiMeterMessage message)
 {
  // MultiMeter is created on first use. AdditionalData values are turned into strings, with a null
  // ToString result stored as empty.
  var channel = this.State.Channels[message.ChannelTag.Id];
  channel.MultiMeter ??= new MultiMeterState();
  channel.MultiMeter.I12 = message.I12;
  channel.MultiMeter.I1R = message.I1R;
  channel.MultiMeter.I2R = message.I2R;
  channel.MultiMeter.V12 = message.V12;
  channel.MultiMeter.V1R = message.V1R;
  channel.MultiMeter.V2R = message.V2R;
  channel.MultiMeter.UpdatedOn = DateTimeOffset.Now;
  channel.MultiMeter.AdditionalData= message.AdditionalData.ToDictionary(i => i.Key, i => i.Value.ToString() ?? string.Empty);
  
  var dto = new MultiMeterChangedDto
  {
    Path = channel.ChannelTag.Path,
    ChannelId = channel.ChannelTag.Id,
    V2R = channel.MultiMeter.V2R,
    V1R = channel.MultiMeter.V1R,
    V12 = channel.MultiMeter.V12,
    I12 = channel.MultiMeter.I12,
    I1R = channel.MultiMeter.I1R,
    I2R = channel.MultiMeter.I2R,
    UpdatedOn = channel.MultiMeter.UpdatedOn,
    AdditionalData = channel.MultiMeter.AdditionalData,
  };
  await SendAsync(dto).ConfigureAwait(false);
 }
 
 [ActorHandler]
 private Task HandleAsync(IdleMessageMessage arg)
 {
  // Only the timestamp is updated; no send is requested, so heartbeats reach observers only inside
  // later snapshots.
  GetChannel(arg.ChannelTag.Id).Heartbeat = DateTimeOffset.Now;
  return Task.CompletedTask;
 }

 private IWorkerBoard GetWorkerBoard(Guid channelId)
 {
  // Unlike GetConnection, this throws the sequence's own exception when no board matches, without
  // naming the channel.
  return _boardCollection.GetConnections().Single(i => i.ChannelTag.Id == channelId);
 }

 private ChannelState GetChannel(Guid channelId)
 {
  // Throws both for an unknown id and for an id stored with a null value.
  if (!State.Channels.TryGetValue(channelId, out var channelState))
  {
   throw new Exception($"Channel {channelId} was not found");
  }

  return channelState ?? throw new Exception($"Channel {channelId} was not found");
 }

 [ActorHandler]
 private async Task HandleAsync(TellDeviceUtilizationAndStats c)
 {
  // Only chambers that have no connection of their own (I16Chamber and Simulated types) get periodic
  // temperature pushes here. TempController1 pushes on each TemperatureControllerUpdatedMessage
  // instead.
  if (!this.State.TemperatureControllers.Any())
  {
   return;
  }
  foreach (var chamber in this.State.TemperatureControllers.Values
             .Where(item=>item.Type is TemperatureControllerType.I16Chamber or TemperatureControllerType.Simulated))
  {
   // One DTO per matching chamber, sent on every 5-second tick even when the temperature has not
   // changed.
   await SendAsync(new TemperatureControllerChangedDto
   {
    TemperatureControllerId = chamber.TemperatureControllerId, 
    Temperature = chamber.Temperature,
   }).ConfigureAwait(false);
  }
 }


 [ActorHandler]
 private Task<CompleteControllerDto> HandleAsync(GetDeviceState c)
 {
  // Answers the request with a fresh snapshot without sending it to observers.
  return Task.FromResult(CreateCompleteStateDto());
 }

 /// <summary>
 /// Arrays are built right away, so the DTO is a copy taken at call time. Sliding averages are
 /// computed at this moment, and MultiMeter and ErrorState stay null when the channel has none.
 /// </summary>
 private CompleteControllerDto CreateCompleteStateDto() =>
  new()
  {
   TemperatureControllers = this.State.TemperatureControllers.Values.Select(c => c.ToTemperatureControllerDto()).ToArray(),
   EmbeddedComputer = this.State.EmbeddedComputer.ToComputerDto(),
   Servers = State.Servers.ToServersDto(),
   TesterType = State.TesterType.ToTesterTypeDto(),
   Channels = State.Channels.Values.Select(i => new ChannelDto
    {
     Name = i.Name,
     Firmware = i.Firmware.ToFirmwareDto(),
     Cell = i.Cell.ToCellDto(),
     TemperatureController = i.TemperatureController.ToDto(),
     Id = i.ChannelTag.Id,
     Board = i.Board.ToBoardDto(),
     State = i.State.ToDto(),
     StateDescription = i.StateDescription,
     Work = i.Work.Select(workState => workState.ToWorkDto()).ToArray(),
     RxSum = i.Rx.Sum,
     RxAvg = i.Rx.GetSlidingWindowsAvgPerSecond(),
     TxSum = i.Tx.Sum,
     TxAvg = i.Tx.GetSlidingWindowsAvgPerSecond(),
     MultiMeter = i.MultiMeter?.ToDto(),
     ChannelErrorState = i.ErrorState?.ToDto()
    }
   ).ToArray()
  };


 [ActorHandler]
 private async Task HandleAsync(ResetAllChannelsCommand c)
 {
  // Boards are reset one after another; an exception from one stops the rest.
  foreach (var worker in _boardCollection.GetConnections())
  {
   await worker.CancelAllWorkAndResetChannelAsync("Reset all boards issued manually").ConfigureAwait(false);
  }
 }

 [ActorHandler]
 private async Task<bool> HandleAsync(ResetChannelCommand channelCommand)
 {
  foreach (var id in channelCommand.ChannelIds)
  {
   // Returns true only after every listed channel has been reset. An unknown id throws and stops
   // at that point.
   await GetConnection(id).CancelAllWorkAndResetChannelAsync("Reset board issued manually").ConfigureAwait(false);
  }
  return true;
 }

 private IWorkerBoard GetConnection(Guid channelId)
 {
  var kvp = _boardCollection.GetConnections().SingleOrDefault(i => i.ChannelTag.Id == channelId);
  return kvp ?? throw new Exception($"Channel not found for id {channelId}");
 }


 /// <summary>
 /// Set by RequestSendState and SendStateToServerSoonAsync, and cleared by every complete send. The
 /// 1 s tick therefore sends at most one full state per second, however many changes happened in
 /// between.
 /// </summary>
 private bool _sendStateRequested;

 private void RequestSendState()
 {
  _sendStateRequested = true;
 }

 /// <summary>
 /// Only sets the flag and returns a completed task; the state goes out on the next tick.
 /// </summary>
 private Task SendStateToServerSoonAsync()
 {
  RequestSendState();
  return Task.CompletedTask;
 }

 /// <summary>
 /// The flag is cleared only after SendAsync returns. If sending throws, the flag stays set and the
 /// next tick tries again.
 /// </summary>
 private async Task SendCompleteStateNowAsync()
 {
  var message = CreateCompleteStateDto();
  await SendAsync(message).ConfigureAwait(false);
  _sendStateRequested = false;
 }

 [ActorHandler]
 private async Task HandleAsync(SendStateMessageTime c)
 {
  // Simulated chambers are stepped on every tick. This does not set the flag, so their
  // temperatures reach observers through the 5 s push or later snapshots.
  AdjustSimulatedTemperatureControllersAutomatically();
  if (_sendStateRequested)
  {
   await SendCompleteStateNowAsync().ConfigureAwait(false);
   _sendStateRequested = false;
  }
 }

 [ActorHandler]
 private async Task HandleAsync(TechnicalObserverConnected arg)
 {
  // A repeated observer name is logged and then replaced. The full state is sent to all observers,
  // including the new one.
  if (_deviceObservers.TryGetValue(arg.ObserverName, out _))
  {
   _logger.LogWarning("Technical observer was already connected");
  }

  _deviceObservers[arg.ObserverName] = arg.DeviceObserver;
  await SendCompleteStateNowAsync().ConfigureAwait(false);
 }

 [ActorHandler]
 private Task HandleAsync(TechnicalObserverDisconnected arg)
 {
  _deviceObservers.Remove(arg.ObserverName, out _);
  return Task.CompletedTask;
 }

 [ActorHandler]
 private async Task HandleAsync(ServerConnected message)
 {
  // The server must already be coupled: First throws when no server matches, but only after the
  // observer has been registered.
  if (_deviceObservers.TryGetValue(message.NetworkConnectionId, out _))
  {
   _logger.LogWarning("Server was already connected");
  }

  _deviceObservers[message.NetworkConnectionId] = message.DeviceObserver;

  var server = this.State.Servers.First(i => i.ServerId == message.ServerId);
  server.IsConnected = true;
  server.PatTesterName = message.PatTesterName;

  SetDisplay();

  await SendCompleteStateNowAsync().ConfigureAwait(false);
 }
 
 [ActorHandler]
 private async Task HandleAsync(ServerDisconnected arg)
 {
  if (_deviceObservers.ContainsKey(arg.NetworkConnectionId))
  {
   _deviceObservers.Remove(arg.NetworkConnectionId);
  }

  // An unknown server id is tolerated here, unlike in ServerConnected.
  var server = this.State.Servers.FirstOrDefault(i => i.ServerId == arg.ServerId);
  if (server != null) server.IsConnected = false;
  
  SetDisplay();
  
  await SendStateToServerSoonAsync().ConfigureAwait(false);
 }
 
 [ActorHandler]
 private async Task HandleAsync(ServerCoupled message)
 {
  // A repeated hostname is only logged; the server is still added, so two entries can share a
  // hostname.
  var duplicate = this.State.Servers.FirstOrDefault(i => i.Hostname == message.Hostname);
  if (duplicate != null)
  {
   _logger.LogWarning("Server was already coupled");
  }
  this.State.Servers.Add(new ServerState
  {
   ServerId = message.Id,
   Hostname = message.Hostname
  });
  
  SetDisplay();
  
  await SendStateToServerSoonAsync().ConfigureAwait(false);
 }
 
 [ActorHandler]
 private async Task HandleAsync(ServerDecoupled message)
 {
  // An unknown id changes nothing and sends nothing.
  var server = State.Servers.FirstOrDefault(i => i.ServerId == message.ServerId);
  if (server != null)
  {
   State.Servers.Remove(server);
   
   SetDisplay();
   
   await SendStateToServerSoonAsync().ConfigureAwait(false);
  }
 }

 private async Task SendAsync(IDto dto)
 {
  // Observers are awaited one after another; an exception from one stops delivery to the rest.
  foreach (var observer in _deviceObservers.Values)
  {
   await observer.SendToClientAsync(dto).ConfigureAwait(false);
  }
 }

 [ActorHandler]
 private async Task HandleAsync(CreateSimulatedChannels createSimulatedChannels)
 {
  // Covers StartWithIndex up to StartWithIndex+Count-1, e.g. start 3 and count 2 give 3 and 4; a
  // count of 0 creates none. Every tag field comes from the number, e.g. 7 gives "7_7_0007*
  // simulated:7".
  for (int i = createSimulatedChannels.StartWithIndex; i < (createSimulatedChannels.StartWithIndex + createSimulatedChannels.Count); i++)
  {
   var number = i;
   var tag = new ChannelTag(
    "simulated",
    "0",
    $"{number}",
    (uint)number,
    $"{number}_{number}_{number.ToString().PadLeft(4, '0')}* simulated:{number}", 
    $"{number}");

   // Simulated channels get preset multimeter readings and additional data, so observers see
   // values without hardware.
   State.Channels[tag.Id] = new ChannelState(tag)
   {
    Name = tag.GenerateChannelName(),
    TechnicalName = tag.Description + "-" + tag.SerialNumberShort,
    MultiMeter = new MultiMeterState()
    {
     I12 = 1.0m,
     I1R = 2.0m,
     I2R = 3.0m,
     V12 = 1.0m,
     V1R = 2.0m,
     V2R = 3.0m,
     AdditionalData = new Dictionary<string, string>()
     {
      {"Dilation", "1.123"},
      {"Freq", "123.123"},
     }
    }
   };

   var channelState = this.State.Channels[tag.Id];
   // Fixed binding to any chamber that already exists. Chambers created later bind through
   // CreateSimulatedChambers instead.
   var chamber = this.State.TemperatureControllers.Values.FirstOrDefault(c => c.IsFixedTo(State.Channels[tag.Id]));
   if (chamber != null)
   {
    channelState.TemperatureController = new ChamberInChannelState()
    {
     TemperatureControllerId = chamber.TemperatureControllerId,
     TemperatureControllerName = chamber.TemperatureControllerName,
     IsFixed = true
    };

    _logger.LogInformation("Assigned chamber {TemperatureControllerName} to channel {ChannelName} as fixed", chamber.TemperatureControllerName, channelState.Name);
   }

   // The simulated board starts only after its channel and binding are in State.
   await _boardCollection.CreatedSimulatedBoardAndStartAsync(tag).ConfigureAwait(false); 
  }
  
  await SendCompleteStateNowAsync().ConfigureAwait(false);
 }
 
 [ActorHandler]
 private async Task HandleAsync(CreateSimulatedChambers createSimulatedChambers)
 {
  foreach (var chamber in createSimulatedChambers.TemperatureControllers)
  {
   // The id is derived from the chamber name with DeterministicGuid.Create and a fixed namespace.
   // Mode is Automatic only when fixed channel names are given; IsFixedToFunc matches a channel's
   // Name against that list.
   var chamberState = new SimulatedTemperatureControllerState()
   {
    TemperatureControllerId = DeterministicGuid.Create( Guid.Parse("2227b810-9dad-11d1-80b4-00c04fd43222"), chamber.TemperatureControllerName),
    TemperatureControllerName = chamber.TemperatureControllerName,
    Temperature = 33.333,
    SetPointTemperature = 10,
    AssignmentMode = chamber.FixedChannelNames is {Length: >0} ? TemperatureControllerAssignmentMode.Automatic : TemperatureControllerAssignmentMode.Manual, 
    Type = TemperatureControllerType.Simulated,
    IsFixedToFunc = _ => chamber.FixedChannelNames?.Contains(_.Name) == true
   };
   this.State.TemperatureControllers[chamberState.TemperatureControllerId] = chamberState;
   _logger.LogInformation("Created simulated chamber {TemperatureControllerName} with id {TemperatureControllerId}", chamberState.TemperatureControllerName, chamberState.TemperatureControllerId);

   if (chamber.FixedChannelNames != null)
   {
    // Names with no matching channel are skipped without logging.
    foreach (var channelName in chamber.FixedChannelNames)
    {
     var channelState = this.State.Channels.Values.FirstOrDefault(c => c.Name == channelName);
     if (channelState != null)
     {
      channelState.TemperatureController = new ChamberInChannelState()
      {
       TemperatureControllerId = chamberState.TemperatureControllerId,
       TemperatureControllerName = chamberState.TemperatureControllerName,
       IsFixed = true
      };
      _logger.LogInformation("Assigned simulated chamber {TemperatureControllerName} to channel {ChannelName}", chamberState.TemperatureControllerName, channelState.Name);
     }
    }
   }
  }
  await SendCompleteStateNowAsync().ConfigureAwait(false);
 }
 
 private void AdjustSimulatedTemperatureControllersAutomatically()
 {
  foreach (var simulatedTemperatureController in this.State.TemperatureControllers.Values.OfType<SimulatedTemperatureControllerState>())
  {
   simulatedTemperatureController.AdjustTemperatureAutomatically();
  }
 }

 [ActorHandler]
 private async Task HandleAsync(TemperatureChamberMessage message)
 {
  // isNew is checked before TryGetValueOrCreate adds the entry. The chamber is keyed by the
  // board's channel id, which is why the setpoint handler later reaches it through GetWorkerBoard
  // with that same id.
  var isNew = this.State.TemperatureControllers.TryGetValueOrNull(message.ChannelTag.Id) == null;
  var chamber = this.State.TemperatureControllers.TryGetValueOrCreate(message.ChannelTag.Id, () =>
  {
   return new AllChannelTemperatureControllerState()
   {
    Type = TemperatureControllerType.I16Chamber,
    AssignmentMode = TemperatureControllerAssignmentMode.Automatic,
    TemperatureControllerId = message.ChannelTag.Id,
    TemperatureControllerName = "Chamber",
   };
  });

  var temperature = message.Temperature ?? 0;
  // A missing temperature counts as 0, and differences of 0.00001 or less are ignored.
  if (Math.Abs(chamber.Temperature - temperature) > 0.00001)
  {
   chamber.Temperature = temperature;
  }
  // A full state is sent only when the chamber first appears; after that its temperature travels
  // with the 5 s push.
  if (isNew)
  {
   await SendCompleteStateNowAsync().ConfigureAwait(false);
  }
  await SetFixedTemperatureControllersAsync().ConfigureAwait(false);
 }

 private async Task SetFixedTemperatureControllersAsync()
 {
  // state records whether any binding changed. Every chamber is checked against every channel, and
  // a later chamber fixed to the same channel overrides an earlier one, as well as any manual
  // binding.
  var state = false;
  foreach (var chamber in this.State.TemperatureControllers.Values)
  {
   foreach (var channel in this.State.Channels.Values)
   {
    if (chamber.IsFixedTo(channel))
    {
     if (channel.TemperatureController?.TemperatureControllerId != chamber.TemperatureControllerId)
     {
      channel.TemperatureController = new ChamberInChannelState()
      {
       TemperatureControllerId = chamber.TemperatureControllerId,
       TemperatureControllerName = chamber.TemperatureControllerName,
       IsFixed = true,
      };
      state = true;
     }
    }
   }
  }
  if (state)
  {
   await SendStateToServerSoonAsync().ConfigureAwait(false);
  }
 }

 [ActorHandler]
 private async Task<bool> HandleAsync(SetTemperatureControllerSetPointTemperature message)
 {
  _logger.LogInformation("{TemperatureControllerId} -> Trying to set Temperature to {NewTemperature}", message.TemperatureControllerId, message.SetPointTemperature);

  var chamber = this.State.TemperatureControllers.TryGetValueOrNull(message.TemperatureControllerId);
  if (chamber == null)
  {
   throw new Exception("Chamber not found");
  }

  // I16Chamber setpoints go to the worker board as a serial command, and TempController1 setpoints
  // go through the collection with a maximum slope. For other types only the stored setpoint
  // changes. If dispatch throws, the setpoint is not stored.
  if (chamber.Type == TemperatureControllerType.I16Chamber)
  {
   //workers are still tagged as "tempControllerId" probably change to channelId
   GetWorkerBoard(message.TemperatureControllerId).ExecuteCommandSequence(SerialCommandSequence.CreateSetTemperature(message.SetPointTemperature));

  }
  else if(chamber.Type == TemperatureControllerType.TempController1)
  {
   await _temperatureControllerCollection.SetTemperatureSetPointAsync(message.TemperatureControllerId, message.SetPointTemperature,message.MaximumSlope).ConfigureAwait(false);
  }
  chamber.SetPointTemperature = message.SetPointTemperature;
  await SendStateToServerSoonAsync().ConfigureAwait(false);

  return true;
 }

 [ActorHandler]
 private async Task<bool> HandleAsync(UpdateTemperatureControllerStateForChannelTemperature message)
 {
  _logger.LogTrace("{TemperatureControllerId} -> Update temperature controller state to setpoint {NewTemperature} current {CurrentTemperature}", message.TemperatureControllerId, message.SetPointTemperature, message.CurrentTemperature);
  
  // Collects every channel currently bound to this controller as an array, so the updates below
  // work on a fixed set.
  var channels = this.State.Channels.Values.Where(c => c.TemperatureController?.TemperatureControllerId == message.TemperatureControllerId).ToArray();
  foreach (var channel in channels)
  {
   // The filter above guarantees TemperatureController is not null for these channels.
   channel.TemperatureController!.Current = new TemperatureControllerInChannelCurrentState()
   {
    SetPointTemperature = message.SetPointTemperature,
    CurrentTemperature = message.CurrentTemperature
   }; 
  }
  var boards = channels.Select(i=>i.ChannelTag.Id).ToArray();
  //update electronics temp controller too
  foreach (var id in boards)
  {
   // Each bound channel's board also gets the setpoint, current temperature and slope, one after
   // another.
   await GetWorkerBoard(id).SetCurrentTemperatureControllerStateAsync(message.SetPointTemperature, message.CurrentTemperature, message.Slope).ConfigureAwait(false);
  }

  await SendStateToServerSoonAsync().ConfigureAwait(false);

  return true;
 }

 [ActorHandler]
 private async Task HandleAsync(TemperatureControllerConnectionDetectedMessage message)
 {
  _logger.LogInformation("{TemperatureControllerId} -> Detected TemperatureController {Description}", message.TemperatureControllerTag.Id, message.TemperatureControllerTag.Description);
  // Only starts the controller; it enters State when TemperatureControllerConnectedMessage
  // arrives.
  await _temperatureControllerCollection.CreateAndStartAsync(message.TemperatureControllerTag).ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(TemperatureControllerConnectionRemovedMessage message)
 {
  await _temperatureControllerCollection.RemoveAsync(message.DevPath).ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(TemperatureControllerDisconnectedMessage disconnectedMessage)
 {
  // Removes the controller and sends the full state at once. Channel bindings that carry this id
  // are left as they are.
  this.State.TemperatureControllers.Remove(disconnectedMessage.Id);
  await SendCompleteStateNowAsync().ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(TemperatureControllerConnectedMessage message)
 {
  // Replaces any entry with the same id. A connected controller always starts in Manual mode,
  // named from its serial number.
  this.State.TemperatureControllers[message.TemperatureControllerTag.Id] = new TemperatureControllerState()
  {
   AssignmentMode = TemperatureControllerAssignmentMode.Manual,
   TemperatureControllerId = message.TemperatureControllerTag.Id,
   TemperatureControllerName = "Temp-Controller-"+ message.TemperatureControllerTag.SerialNumber, 
   Type = TemperatureControllerType.TempController1
  };
  await SendCompleteStateNowAsync().ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(TemperatureControllerUpdatedMessage message)
 {
  _logger.LogTrace("{TemperatureControllerId} -> Updated {Description} with Temperature: {Temp}", message.Id, message.Description, message.Temperature);
  // Updates for unknown ids are logged and dropped. Known ones are pushed to observers at once,
  // without waiting for the timer.
  var controller = this.State.TemperatureControllers.TryGetValueOrNull(message.Id);
  if (controller == null)
  {
   _logger.LogError("{TemperatureControllerId} -> Not Found!", message.Id);
   return;
  }
  controller.Temperature = message.Temperature;
  await SendAsync(new TemperatureControllerChangedDto
  {
   TemperatureControllerId = message.Id,
   Temperature = message.Temperature,
  }).ConfigureAwait(false);
 }
 
 [ActorHandler]
 private async Task HandleAsync(TextMessageMessage msg)
 {
  // The channel's error state is set before the message is passed on to its board.
  await SetChannelErrorsAsync(State.Channels[msg.ChannelTag.Id], msg).ConfigureAwait(false);
  await TryProcessOnBoardAsync(msg).ConfigureAwait(false);
 }

 private async Task SetChannelErrorsAsync(ChannelState channelState, TextMessageMessage msg)
 {
  // ERROR always overwrites. WARNING overwrites only when the current state is not Error, so an
  // error is never downgraded. Example: Error then Warning keeps Error; Warning then Warning
  // replaces the text. Other severities leave the state alone.
  switch (msg.Severity)
  {
   case "ERROR":
    channelState.ErrorState = new ErrorState(SeverityEnum.Error,msg.Message);
    await SendStateToServerSoonAsync().ConfigureAwait(false);
    break;
   case "WARNING" when channelState.ErrorState is not {Severity: SeverityEnum.Error}:
    channelState.ErrorState = new ErrorState(SeverityEnum.Warning,msg.Message);
    await SendStateToServerSoonAsync().ConfigureAwait(false);
    break;
  }
 }

 private async Task ClearChannelErrorsAsync(ChannelState channelState)
 {
  channelState.ErrorState = null;
  await SendStateToServerSoonAsync().ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(ConfirmErrorsMessage msg)
 {
  // Confirming clears the error state and defers a state send.
  await ClearChannelErrorsAsync(State.Channels[msg.ChannelTag.Id]).ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(ResettedMessage msg)
 {
  await ClearChannelErrorsAsync(State.Channels[msg.ChannelTag.Id]).ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(ScriptExecutionStateMessage obj)
 {
  await TryProcessOnBoardAsync(obj).ConfigureAwait(false);
 }
 
 [ActorHandler]
 private async Task HandleAsync(OutputHeaderMessage obj)
 {
  await TryProcessOnBoardAsync(obj).ConfigureAwait(false);
 }
 
 [ActorHandler]
 private async Task HandleAsync(ScriptProgressMessage obj)
 {
  await TryProcessOnBoardAsync(obj).ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(OutputDataMessage obj)
 {
  await TryProcessOnBoardAsync(obj).ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(TemperatureRequestMessage obj)
 {
  await TryProcessOnBoardAsync(obj).ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(PassVariableMessage obj)
 {
  await TryProcessOnBoardAsync(obj).ConfigureAwait(false);
 }

 [ActorHandler]
 private async Task HandleAsync(InitCompletedMessage obj)
 {
  await TryProcessOnBoardAsync(obj).ConfigureAwait(false);
 }
 
 [ActorHandler]
 private async Task HandleAsync(ResettedCustomBoardMessage obj)
 {
  await TryProcessOnBoardAsync(obj).ConfigureAwait(false);
 }
 
 private async Task<bool> TryProcessOnBoardAsync(IBoardMessage obj)
 {
  // Looks up the board by channel tag. A missing board is logged and the message is dropped.
  var channel = _boardCollection.GetWorkerBoard(obj.ChannelTag);
  if (channel == null)
  {
   _logger.LogWarning("Did not find board {ChannelTag} for message {MessageType}", obj.ChannelTag, obj.GetType().Name);
   return false;
  }
  var processed = await channel.ProcessBoardMessageAsync(obj).ConfigureAwait(false);
  // A text message the board did not handle is logged in a scope named after the channel. ERROR,
  // WARNING and INFO map to their levels, and anything else logs as Warning; time and count are
  // padded to 9 and 8 characters.
  if (!processed && obj is TextMessageMessage textMessage)
  {
   using (_logger.BeginScope(new Dictionary<string, object>()
          {
           {"Scope", textMessage.ChannelTag.GenerateChannelName()},
           {"LogFileName", textMessage.ChannelTag.GenerateChannelName().ToSimpleFileName()},
          }))
   {
    _logger.Log(textMessage.Severity switch
              {
               "ERROR"=>LogLevel.Error,
               "WARNING"=>LogLevel.Warning,
               "INFO"=>LogLevel.Information,
               _=>LogLevel.Warning
              },"Message {T} {MsgCount} {ArgMessage}",textMessage.Time.PadLeft(9), textMessage.MsgCount?.PadLeft(8),textMessage.Message);
   }

   return true;
  }

  if (!processed && obj is InitCompletedMessage )
  {
   _logger.LogInformation("Board {ChannelTag} init completed",obj.ChannelTag);
   return true;
  } 
  if (!processed && obj is ResettedMessage )
  {
   return true;
  }
  
  if (!processed)
  {
   _logger.LogWarning("Did not process board message {MessageType} for {ChannelTag}",obj.GetType().Name,obj.ChannelTag);
  }
  return processed;
 }

 [ActorHandler]
 private Task HandleAsync(WorkStatusQueued message)
 {
  var channelState = GetChannel(message.ChannelId);
  // Queued work is appended to the channel's list, which also makes the channel count as busy for
  // manual assignments.
  var workState = new WorkState(message.ScriptExecutionId, message.TaskType, message.Description,
   WorkStateStatus.Queued, message.TaskType, message.Context);
  channelState.Work.Add(workState);
  RequestSendState();
  return Task.CompletedTask;
 }
 
 [ActorHandler]
 private Task HandleAsync(WorkStatusChanged message)
 {
  var channelState = GetChannel(message.ChannelId);
  // Queued must arrive through WorkStatusQueued and other statuses throw. Single throws if the
  // work was never queued or appears twice. Finished work is removed before the next flush, so the
  // flushed state no longer lists it.
  switch (message.Status)
  {
   case WorkStateStatus.Queued:
    throw new NotSupportedException("Use WorkStatusQueued");
   case WorkStateStatus.Started:
   case WorkStateStatus.Finished:
    var workState = channelState.Work.Single(i => i.ScriptExecutionId == message.ScriptExecutionId);
    workState.State = message.Status;
    RequestSendState();
    if (workState.State == WorkStateStatus.Finished)
    {
     channelState.Work.Remove(workState);
    }
    break;
   default:
    throw new ArgumentOutOfRangeException();
  }

  return Task.CompletedTask;
 }

 [ActorHandler]
 private async Task<CreateWorkResult> HandleAsync(StartScriptCommand command)
 {
  var worker = GetWorkerBoard(command.ChannelId);
  // The worker is resolved first, so an unknown channel fails before any script task is created.
  var task = await _scriptWorkFactory.CreateAsync(command.Configuration).ConfigureAwait(false);
  await worker.AddAsync(task).ConfigureAwait(false);
  return new CreateWorkResult();
 }

 [ActorHandler]
 private async Task HandleAsync(StopScriptCommand command)
 {
  var boards = _boardCollection.GetConnections();
  foreach (var board in boards)
  {
   // The stop request is sent to every board, since the channel is not looked up. The last
   // argument is false here and true in AbortScriptCommand.
   await board.FindWorkAndStopAsync<ScriptTask>(w => w.Configuration.ScriptExecutionId == command.ScriptExecutionId, false).ConfigureAwait(false);
      
  }
 }
    
 [ActorHandler]
 private async Task HandleAsync(AbortScriptCommand command)
 {
  var boards = _boardCollection.GetConnections();
  foreach (var board in boards)
  {
   await board.FindWorkAndStopAsync<ScriptTask>(w => w.Configuration.ScriptExecutionId == command.ScriptExecutionId, true).ConfigureAwait(false);
      
  }
 }
    
 [ActorHandler]
 private async Task HandleAsync(UpdateScriptCommand command)
 {
  var id = command.ScriptExecutionId;
  // The channel is found from the work lists in State. Only Started or Queued work can be updated;
  // anything else throws.
  var channel = GetChannelById(id);
     
  if (channel == null)
  {
   throw new Exception($"Script {command.ScriptExecutionId} not found on any channel");
  }
  
  if (channel.Value.Item2.State is WorkStateStatus.Started or WorkStateStatus.Queued)
  {
   await GetWorkerBoard(channel.Value.Item1).FindWorkAndExecuteAsync<ScriptTask>(
    w => w.Configuration.ScriptExecutionId == command.ScriptExecutionId,
    (work, connection) => work.UpdateScriptAsync(command.Script, connection)).ConfigureAwait(false);
  }
  else
  {
   throw new Exception($"Script {command.ScriptExecutionId} is not in a state to be updated");
  }
 }

 /// <summary>
 /// Searches each channel's work list for the script execution id and returns the first match as
 /// channel id and WorkState, or null when there is none.
 /// </summary>
 private (Guid, WorkState)? GetChannelById(ScriptExecutionId id)
 {
  foreach (var channelState in State.Channels)
  {
   foreach (var workState in channelState.Value.Work)
   {
    if (workState.ScriptExecutionId == id)
    {
     return (channelState.Key, workState);
    } 
   }
  }

  return null;
 }
    
}
