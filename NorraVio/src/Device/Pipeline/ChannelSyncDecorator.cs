/*
 * Mirrors the traffic of one connection into device state as DTOs, while passing every message on
 * to the inner handler. AppendToQueueAsync forwards each message directly and also puts it in this
 * handler's own queue. The base class's queue loop then calls ProcessMessageAsync, which picks a
 * DTO by message type or by header and writes it through IDeviceState. The path and id in each DTO
 * come from the ConnectionId set by StartAsync. Stopping closes this queue, and the inner handler
 * is stopped only after that queue has drained.
 */
using System.Text.Json;
using NorraVio.Controller.Collections;
using NorraVio.Controller.Collections.Dto;
using NorraVio.Controller.Collections.Dto.Channels;
using NorraVio.Device.Connections.Usb;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Enums;
using NorraVio.Infrastructure.Messages;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Device.Pipeline;

public class ChannelSyncDecorator : HandlerBase, IHandleMessage
{
    private readonly IHandleMessage _inner;
    private readonly IDeviceState _deviceState;

    public ChannelSyncDecorator(ILogger<ChannelSyncDecorator> logger,
        IHandleMessage inner, IDeviceState deviceState) : base(logger)
    {
        _inner = inner;
        _deviceState = deviceState;
    }

    public Task StartAsync(ConnectionId connectionId)
    {
        // Both start in parallel. StartProcessingAsync returns without waiting for the queue loop,
        // so this task ends once the inner handler has started.
        return Task.WhenAll(StartProcessingAsync(connectionId), _inner.StartAsync(connectionId));
    }

    public async Task AppendToQueueAsync(IPipelineMessage message)
    {
        // The inner handler gets the message at the same time as this handler's queue, so writing
        // DTOs never delays later stages. Because the two paths are independent, state writes may
        // lag behind or interleave with inner processing.
        await Task.WhenAll(_inner.AppendToQueueAsync(message), AppendMessageAsync(message)).ConfigureAwait(false);
    }

    public Task StopAsync()
    {
        // This closes only this handler's queue. The inner handler is stopped from
        // ProcessCompleteAsync after the queue has drained, so stopping moves down the chain in
        // order.
        Complete();
        return Task.CompletedTask;
    }

    private async Task WriteToDeviceStateAsync(IDto dto)
    {
        await _deviceState.WriteAsync(dto).ConfigureAwait(false);
    }

    protected override async Task ProcessMessageAsync(IPipelineMessage message)
    {
        try
        {
            // ConnectionId is set by StartAsync. Any message dequeued while it is null would have
            // no path or id, so it produces no DTO.
            if (ConnectionId != null)
            {
                if (message is ConnectionRemovedMessage)
                    await WriteToDeviceStateAsync(new ChannelRemovedDto
                        { Path = ConnectionId.Path, ConnectionId = ConnectionId.Id }).ConfigureAwait(false);

                // A newly detected channel starts with both state and board type set to
                // NoHardware. Later ConnectionStateChanged and HardwareInfoGenerated messages
                // update it.
                if (message is ConnectionDetectedMessage m)
                    await WriteToDeviceStateAsync(new ChannelAddedDto
                    {
                        Description = ConnectionId.Description,
                        Path = ConnectionId.Path,
                        State = UsbConnectionStates.NoHardware.ToString(),
                        BoardType = BoardTypeEnum.NoHardware.ToString(),
                        ConnectionId = ConnectionId.Id,
                        SerialNumber = m.SerialNumber,
                        SerialNumberShort = ConnectionId.SerialNumberShort,
                        TesterType = m.TesterTyp,
                        TesterVersionNumber = m.Name
                    }).ConfigureAwait(false);

                // Send becomes a Tx update. Every other direction value is reported as Rx.
                if (message is BytesTransferredMessage b)
                    if (b.Type == DirectionType.Send)
                        await WriteToDeviceStateAsync(new TxDataChanged
                        {
                            Path = ConnectionId.Path,
                            ConnectionId = ConnectionId.Id,
                            Tx = b.BytesTransferred
                        }).ConfigureAwait(false);
                    else
                        await WriteToDeviceStateAsync(new RxDataChanged
                        {
                            Path = ConnectionId.Path,
                            ConnectionId = ConnectionId.Id,
                            Rx = b.BytesTransferred
                        }).ConfigureAwait(false);

                if (message is ConnectionStateChanged c2)
                    await WriteToDeviceStateAsync(new ConnectionStateChangedDto
                    {
                        Path = ConnectionId.Path,
                        ConnectionId = ConnectionId.Id,
                        States = c2.State,
                        DetectionFinished = IsDetectionFinished(c2.State, c2.BoardType)
                    }).ConfigureAwait(false);

                // The switch only picks the task, and the single await runs it. Headers that are
                // not listed produce no DTO.
                if (message is HeaderPayloadMessage mh)
                    await (mh.Header switch
                    {
                        "InitCompleted" => CreateInitCompletedAsync(),
                        "Resetted" => CreateChannelResettedAsync(),
                        "HardwareInfoGenerated" => CreateBoardInfoAsync(mh),
                        "CellInfoGenerated" => CreateCellInsertedAsync(mh),
                        "CellInsertionStateChanged" => HeaderPayloadToStateAsync(mh),
                        _ => Task.CompletedTask
                    }).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            // Catching here stops one failed state write from reaching the base loop. The message
            // is logged and the queue moves on.
            Logger.LogError(e, "Unhandled Exception in processing IPipelineMessage. Message:{@Message}", message);
        }
    }

    /// <summary>
    /// The header and the JSON payload are passed on unparsed, so state consumers must decode the
    /// payload themselves.
    /// </summary>
    private async Task HeaderPayloadToStateAsync(HeaderPayloadMessage headerPayloadMessage)
    {
        if (ConnectionId == null) return;
        var headerPayloadToStateDto = new HeaderPayloadToStateDto
        {
            Header = headerPayloadMessage.Header,
            Payload = headerPayloadMessage.Payload,
            ConnectionId = ConnectionId.Id
        };
        await WriteToDeviceStateAsync(headerPayloadToStateDto).ConfigureAwait(false);
    }

    private async Task CreateInitCompletedAsync()
    {
        if (ConnectionId == null) return;
        var channelInitializedDto = new ChannelInitializedDto
        {
            ConnectionId = ConnectionId.Id
        };
        await WriteToDeviceStateAsync(channelInitializedDto).ConfigureAwait(false);
    }

    private async Task CreateChannelResettedAsync()
    {
        if (ConnectionId == null) return;
        var channelResettedDto = new ChannelResettedDto
        {
            ConnectionId = ConnectionId.Id
        };
        await WriteToDeviceStateAsync(channelResettedDto).ConfigureAwait(false);
    }

    /// <summary>
    /// Example: NoHardware with board type Mainboard gives true, while NoHardware with NoHardware
    /// gives false. Processing, Disconnecting and Disconnected give true. CheckFirmware,
    /// InstallFirmware, Connecting and Error give false.
    /// </summary>
    private bool IsDetectionFinished(UsbConnectionStates states, BoardTypeEnum boardType)
    {
        bool retVal;
        switch (states)
        {
            case UsbConnectionStates.NoHardware:
                retVal = boardType != BoardTypeEnum.NoHardware;
                break;
            case UsbConnectionStates.CheckFirmware:
                retVal = false;
                break;
            case UsbConnectionStates.InstallFirmware:
                retVal = false;
                break;
            case UsbConnectionStates.Connecting:
                retVal = false;
                break;
            case UsbConnectionStates.Processing:
                retVal = true;
                break;
            case UsbConnectionStates.Disconnecting:
                retVal = true;
                break;
            case UsbConnectionStates.Disconnected:
                retVal = true;
                break;
            case UsbConnectionStates.Error:
                retVal = false;
                break;
            default:
                // A value outside the listed cases is logged and treated as not finished.
                Logger.LogError("Unrecognized State in IsDetectionFinished. Stats:{State}", states);
                retVal = false;
                break;
        }

        return retVal;
    }

    protected override Task ProcessCompleteAsync()
    {
        // This runs once this handler's queue is empty, so the inner handler is stopped only after
        // every queued message has produced its DTOs.
        return _inner.StopAsync();
    }

    /// <summary>
    /// Writes the raw payload first, then derives a typed DTO from it. Example:
    /// {"CellInserted":1,"EepromContent":"X"} gives a CellInsertedDto with CellTag X. CellInserted
    /// 0, or any other number, gives a CellRemovedDto. With no CellInserted property, only the raw
    /// DTO is written.
    /// </summary>
    private async Task CreateCellInsertedAsync(HeaderPayloadMessage headerPayloadMessage)
    {
        if (ConnectionId == null) return;
        var headerPayloadToStateDto = new HeaderPayloadToStateDto
        {
            Header = headerPayloadMessage.Header,
            Payload = headerPayloadMessage.Payload,
            ConnectionId = ConnectionId.Id
        };
        // This write happens before parsing. A malformed payload still reaches device state in raw
        // form, even though the catch below then skips the typed DTO.
        await WriteToDeviceStateAsync(headerPayloadToStateDto).ConfigureAwait(false);
        try
        {
            using var channelDoc = JsonDocument.Parse(headerPayloadMessage.Payload);
            if (channelDoc.RootElement.TryGetProperty("CellInserted", out var cellInsertedElement))
                if (cellInsertedElement.GetInt16() == 1)
                {
                    var cellTag = string.Empty;
                    if (channelDoc.RootElement.TryGetProperty("EepromContent", out var midevioBoardEepromData))
                        cellTag = midevioBoardEepromData.GetString();

                    var cellInsertedDto = new CellInsertedDto
                    {
                        IsCellInserted = true,
                        Path = ConnectionId.Path,
                        ConnectionId = ConnectionId.Id,
                        CellTag = cellTag ?? string.Empty
                    };
                    await WriteToDeviceStateAsync(cellInsertedDto).ConfigureAwait(false);
                }
                else
                {
                    var cellRemovedDto = new CellRemovedDto
                    {
                        Path = ConnectionId.Path,
                        ConnectionId = ConnectionId.Id
                    };
                    await WriteToDeviceStateAsync(cellRemovedDto).ConfigureAwait(false);
                }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Unhandled Exception parsing CellInfoGenerated payload. Payload:{Payload}",
                headerPayloadMessage.Payload);
        }
    }

    private async Task CreateBoardInfoAsync(HeaderPayloadMessage headerPayloadMessage)
    {
        try
        {
            if (ConnectionId != null)
            {
                var doc = JsonDocument.Parse(headerPayloadMessage.Payload);
                var boardInfoChangedDto = new BoardInfoChangedDto
                {
                    Path = ConnectionId.Path,
                    ConnectionId = ConnectionId.Id
                };
                // BoardType arrives as a string. "0", "1" and "2" map to Mainboard, "3" maps to
                // ChannelBoard, and any other string maps to NoHardware. If the property is
                // absent, the DTO keeps its default.
                if (doc.RootElement.TryGetProperty("BoardType", out var boardTypeElement))
                    boardInfoChangedDto.BoardType = boardTypeElement.GetString() switch
                    {
                        "0" => BoardTypeEnum.Mainboard,
                        "1" => BoardTypeEnum.Mainboard,
                        "2" => BoardTypeEnum.Mainboard,
                        "3" => BoardTypeEnum.ChannelBoard,
                        _ => BoardTypeEnum.NoHardware
                    };

                // Each Fill method copies one optional string property. A missing property leaves
                // the DTO field untouched, and a JSON null becomes a placeholder text.
                FillBoardId(doc, boardInfoChangedDto);
                FillMajorRevision(doc, boardInfoChangedDto);
                FillFirmwareVersion(doc, boardInfoChangedDto);
                FillFirmwareDate(doc, boardInfoChangedDto);
                // The DTO holds only copied strings and enum values, so the document can be
                // released before the write.
                doc.Dispose();
                await WriteToDeviceStateAsync(boardInfoChangedDto).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Unhandled Exception parsing HardwareInfoGenerated payload. Payload:{Payload}",
                headerPayloadMessage.Payload);
        }
    }

    /// <summary>
    /// A value that is not a string, such as a number, makes GetString throw. That throw skips the
    /// whole board-info DTO through the caller's catch.
    /// </summary>
    private static void FillFirmwareDate(JsonDocument channelDoc, BoardInfoChangedDto dto)
    {
        if (channelDoc.RootElement.TryGetProperty("FirmwareDate", out var boardDateElement))
            dto.FirmwareDate = boardDateElement.GetString() ?? "Date not decodable";
    }

    private static void FillFirmwareVersion(JsonDocument channelDoc, BoardInfoChangedDto dto)
    {
        if (channelDoc.RootElement.TryGetProperty("FirmwareVersion", out var boardVersionElement))
            dto.FirmwareVersion = boardVersionElement.GetString() ?? "FirmwareVersion not decodable";
    }

    private static void FillMajorRevision(JsonDocument channelDoc, BoardInfoChangedDto dto)
    {
        if (channelDoc.RootElement.TryGetProperty("BoardRevMajor", out var boardVersionElement))
            dto.BoardVersion = boardVersionElement.GetString() ?? "BoardVersion not decodable";
    }

    private static void FillBoardId(JsonDocument channelDoc, BoardInfoChangedDto dto)
    {
        if (channelDoc.RootElement.TryGetProperty("BoardId", out var boardIdElement))
            dto.BoardId = boardIdElement.GetString() ?? "BoardId not decodable";
    }
}
