/*
 * Turns cell-related controller messages into channel aggregate commands. EEPROM read results
 * become a ChangeCellInfo carrying a cell tag parsed from the EEPROM JSON, and insertion-state
 * changes become InsertCell or RemoveCell. The public HandleAsync takes a one-slot semaphore,
 * switches on the message's payload type and hands off to one of two private overloads, so this
 * instance processes at most one event of either kind at a time. Unrecognised or rejected events
 * end with DispatchResult.Default, and each command handler is awaited before the result is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;

using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.DeviceConnectionHandlers;

public class CellDeviceHandler : IHandleDeviceEvent {

    private readonly IHandleCommand<ChangeCellInfo> _changeCellInfoHandler;

    private readonly IHandleCommand<InsertCell> _insertCellHandler;

    /// <summary>
    /// One-slot semaphore shared by both message kinds; it serialises HandleAsync calls on this
    /// instance so that command dispatches from concurrent events run one after another.
    /// </summary>
    private readonly SemaphoreSlim _isAvailable = new(1, 1);

    private readonly ILogger _logger;

    private readonly IHandleCommand<RemoveCell> _removeCellHandler;

    public CellDeviceHandler(
        ILogger<CellDeviceHandler> logger
       , IHandleCommand<ChangeCellInfo> changeCellInfoHandler
       , IHandleCommand<InsertCell> insertCellHandler
       , IHandleCommand<RemoveCell> removeCellHandler) {
        _logger = logger;
        _changeCellInfoHandler = changeCellInfoHandler;
        _insertCellHandler = insertCellHandler;
        _removeCellHandler = removeCellHandler;
    }

    /// <summary>
    /// A new list is built on every read of this property.
    /// </summary>
    public IEnumerable<Type> Types => new List<Type> {
        typeof(HeaderPayloadMessage<CellInfoGeneratedPayload>), typeof(HeaderPayloadMessage<CellInsertionStateChangedPayload>),
    };

    public async Task<DispatchResult> HandleAsync(IDeviceEvent @event) {
        try {
            await _isAvailable.WaitAsync().ConfigureAwait(false);
            // Matching is on the closed generic type, so a HeaderPayloadMessage with any other
            // payload matches neither case and falls through to the Default return after the
            // semaphore is released.
            switch (@event) {
                case HeaderPayloadMessage<CellInfoGeneratedPayload> eepromResponse:
                    return await HandleAsync(@event, eepromResponse)
                        .ConfigureAwait(false);
                case HeaderPayloadMessage<CellInsertionStateChangedPayload> cellInsertStateChanged:
                    return await HandleAsync(@event, cellInsertStateChanged)
                        .ConfigureAwait(false);
            }
        }
        catch (Exception e) {
            Console.WriteLine(e);
            throw;
        }
        finally {
            // Runs on every exit, including the returns inside the switch, so the slot is given
            // back before the result reaches the caller.
            _isAvailable.Release();
        }

        return DispatchResult.Default;
    }

    private async Task<DispatchResult> HandleAsync(IDeviceEvent @event, HeaderPayloadMessage<CellInfoGeneratedPayload> data) {
        // Cell memory is read only from channel boards; other channels are dropped here.
        if (data.ChannelType != Contract.Connections.ChannelType.ChannelBoard) {
            _logger.LogDebug(
                "Channel {Channel} -> Channel is not a Channelboard. Discarding Event. Event: {@Event}",
                data.ChannelId,
                @event);
            return DispatchResult.Default;
        }

        // Both flags must equal exactly 1; a missing EEPROM or a failed read ends handling with a
        // warning and no command.
        if (data.Payload.EepromDetected != 1 || data.Payload.EepromReadSuccess != 1) {
            _logger.LogWarning(
                "Channel {Channel} -> No EEprom detected or No EEprom Read Success. Event: {@Event}",
                data.ChannelId,
                @event);
            return DispatchResult.Default;
        }

        _logger.LogDebug(
            "Channel {Channel} -> Found EEprom. Event: {@Event}",
            data.ChannelId,
            @event);

        string? cellTag;
        string  eepromContent;
        try {
            // Single quotes are swapped for double quotes so single-quoted content becomes valid
            // JSON, e.g. {'id': 42} becomes {"id": 42}; this converted text, not the raw payload,
            // is what goes into the command.
            eepromContent = data.Payload.EepromContent.Replace('\'', '\"');
            var jsonElement = JObject.Parse(eepromContent);

            var properties = jsonElement.Properties();
            // The name is compared through ToUpper, so "id", "Id" and "ID" all match; if more than
            // one such property exists SingleOrDefault throws and the catch below logs it and
            // drops the event.
            var id         = properties.SingleOrDefault(item => item.Name.ToUpper() == "ID");

            // Reached when the content parses but has no ID property; no command is sent.
            if (id is null) {
                _logger.LogWarning(
                    "Channel {Channel} -> EEprom could not be parsed to Json. Content:{Content}",
                    data.ChannelId,
                    data.Payload.EepromContent);
                return DispatchResult.Default;
            }

            // For the example above the token 42 yields the tag "42"; a string value gives its
            // text without quotes.
            cellTag = id.Value.ToString();
        }
        catch (Exception e) {
            _logger.LogError(
                e,
                "Channel {Channel} -> Could not deserialize Eeprom Content. Content:{Content} ",
                data.ChannelId,
                data.Payload.EepromContent);
            return DispatchResult.Default;
        }

        _logger.LogInformation(
            "Channel {Channel} -> Found new CellTag: {CellTag}",
            data.ChannelId,
            cellTag);

        // The fields set after ToCommand tie the command to the channel aggregate and carry the
        // tag and converted EEPROM text; HasPatButton and IsAssignable are fixed to true and false
        // whatever the content says.
        var command = @event.ToCommand<ChangeCellInfo>(this);
        command.AggregateId      = data.ChannelId;
        command.CellTag          = cellTag;
        command.EepromContent    = eepromContent;
        command.HasPatButton     = true;
        command.IsAssignable     = false;
        command.IgnoreConcurrency = true;
        await _changeCellInfoHandler.HandleAsync(command)
                                    .ConfigureAwait(false);
        return DispatchResult.Default;
    }

    private async Task<DispatchResult>
        HandleAsync(IDeviceEvent @event, HeaderPayloadMessage<CellInsertionStateChangedPayload> data) {
        // Only the value 1 means inserted; every other value, not just 0, is handled as a removal.
        if (data.Payload.CellIsInserted == 1) {
            var command = @event.ToCommand<InsertCell>(this);
            command.AggregateId      = data.ChannelId;
            command.IgnoreConcurrency = true;
            // CorrelationId is reset to Guid.Empty after ToCommand, replacing any value it set.
            command.CorrelationId    = Guid.Empty;
            command.CellTag          = string.Empty;
            await _insertCellHandler.HandleAsync(command)
                                    .ConfigureAwait(false);
        }
        else {
            // Built with new instead of ToCommand, so it holds only the members set here plus
            // their defaults and takes nothing from the event but the channel id.
            var command = new RemoveCell {
                AggregateId      = data.ChannelId
              , IgnoreConcurrency = true
              , CorrelationId    = Guid.Empty
              , CellTag          = string.Empty
            };
            await _removeCellHandler.HandleAsync(command)
                                    .ConfigureAwait(false);
        }

        return DispatchResult.Default;
    }
}
