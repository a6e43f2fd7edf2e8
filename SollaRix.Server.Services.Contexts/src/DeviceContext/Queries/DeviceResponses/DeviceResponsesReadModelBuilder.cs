/*
 * Maintains a per-device read model of DeviceInfo records from the events of device,
 * device-settings, channel and experiment aggregates, and pushes a SignalR message for most
 * changes. A DeviceInfo is created by DeviceSettingsCreated. Most other handlers look the record
 * up by ResponseId, skip the event when it is missing, mutate it, and write it back with
 * UpsertAsync. Handlers that touch channel state call CalculateChannelsAsync before the upsert, so
 * the stored counters match the channel list they were computed from. Events without a registered
 * handler reach HandleDeviceAsync, which only advances version numbers.
 */
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Device;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;
using ChannelCreated = SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events.ChannelCreated;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceResponses;

/// <summary>
/// Catch-up projection: every change is written through _writer and announced through _context, and
/// the record is re-read from _reader at the start of each handler.
/// </summary>
public class DeviceResponsesReadModelBuilder : CatchupReadModelBuilderBase
{
	/// <summary>
	/// Picture stored on every DeviceInfo created by DeviceSettingsCreated, until a
	/// DevicePictureChanged event replaces it.
	/// </summary>
	internal const string DefaultBase64Picture = "iVBORw0KGgoAAAANSUhEUgAAAJYAAACWCAYAAAA8AXHiAAAACXBIWXMAAAsSAAALEgHS3X78AAAN50lEQVR4Ae1dS44aSRBNt7xEas+aRbdP0IzE3swJzJzA+ATGJzB9AtMnGDjB4BMY9khuTjBdC9bTSOx7lMxLKGioT2REfqrqSQjLaqAq41VEZERkxJuXlxdVRyzX245S6p1SqofbN++3SqmbkkuSKKWe8O956v2522491nF9a0EskKgD8mjifHB8CQsQT5PtsQ5kqySxluvtLUjUx/t1AJeVxgYkm+n3brv1VPyjcaAyxAKZNJEGSqm7AC6pDFYg2aQqJIuaWMv19h2IFCOZLkGTbAKSPYd5ifmIkljL9bYHMn0K4HIkMQXB5v4ugYaoiLVcbzWZhhXSTkWhtdi4225N4rjcSIgFQo0IYYCqQYc1RjEQLGhiNYS6iOAJFiSx4EONPMSbYsMCBAvOBwuKWNjljWvglHNDO/nDkHaRVwFcww7L9XaI6HRDqvLQa/aENQwC3jUWApuTwMxeOveXB0puURLaPA58B1q9EgvO+dhTykWnVR6RWnnC65FqTmDGOyCaSSl1PN7b0Kdz74VYEIK+6Y8OfzYBieYu83OpvKV5udRuP6C9nPtezomFSoOZowU2ObhZKBUFuP8+Xi4CvfqB6ru+f6fEcmT6klRCN+jyFJDM5Dol18S5aXRGrOV6qwn1RfAnFiBTNGmPNPDQDYQ3MQ/ddsvJzlGcWA5iU9Emas/BQYLdScxLlFgg1VzIl5gi6ly5Ijl1cPpHQgTTvmdPklxixBIk1QJPXC1qyeGHjQVMpCi5RIglRKoEW+dKmLyygImcMO+mxcjFTiwhUt13260R4/dFi+V6q9fhG+P1i5CLlVgCpFpBS9XyCNUlwDxOmNeZlVxsxBIgVaOlcsCsvVjJxVndMGYilQ7m/dGQKh9Yoz+wZra4gwxZwKKxGIOf4tvgokidlDZJ5Ut4RjL7yVfog9lasARRrYmFiPFfthfis1gNJDLVCB1LAelwiEl0O9vBMgeiP9tmMKyIBYHMGfJczlINBqk8XV8wIb5J5S2dkIzJemxgOcibJjKx8IQ8MgjF+ukoitQB16GH4rwEkfSZtFZmsiL6ejvUa7Vx3jmCdU5IpQmFHZT2gb57qvi8gbDFS4ixpp8tv+YGMiaBpLGYnghXpBpBQ4XWGEQ8k+BTTqWJheToo6WgxEmFFAhXCEQSolWeDOTawCSW2vFSTOHEklQPDkiltdTPSI7if4R57BX429LAWj9YfMU1xSSW0ljwDb6X/ZEUpt12a2Dx+UzAOZ9FfNBVLNuwXG8nlqGIr912q3AAtTCxILQnC2216rZbHeJnc+G4ll4SIqaRIYiqTeJt0esqYwptatU3qR6f7EjF06rQ40GbxjmIwAYQomeR/rkuk/IpRCzYfxs12hd0TrmCtCHhTpBcfYuv+FTUFyyqsWzs/r3UlrqipDKQIpder3uLryjEhVwfy3K7KuZXMYU9YoBIYn653j5a+Fu54aIiGstGW4nsAFO7v6qTSnGXs6RgI5tcTmQSC9qK6hDfC1Z+clZPxoBPkAUbIBuqSbzJu55MU7hcb5+IxEq67VZWDRMZDLG0WEGKgOdBSsYXNZaltpIygR1L0xwzSm33S4Aqq0ytlWUKqRn4hWBi1TadFDs+cqd+IKsF8eMXOXKWWLh4qg8jUhKyXG9ddWcJHRIamyqzu0tEf3vhA1T1OBV02MXSQRlYnEzzUqiDNw3WbMuYKfigXQLOddbftVxvp8Qg+CC1Nnu8ct6xlf+XeI3vpQ4ULNfbuaPk8gLN+mdF/hjxNNMpxlVKib2UG/fxD/Hjv53G2c6ZQhttJXlKRdppX+HYWa8oqdT/T7s+nTPCDume6ShWHtg3R5DdlOt6OIklWmMFJ5N643nQD0XHdtOBkhdtHldC12lwjR0yN6gyzCYW1CHFZ5DcCe6BWq6vzF/7mbNGDBqsI/gQGLBXi1jsEO/AnT1ONVaQ2ioNFJv9jppxW4iVSIOs1G18EUiVIVHX46hq4pRYlJKKjev2jNgRdSwF5+Iwx0DQ52KtejDAmlCu+Ugp7YllYQa99PzUuxDtaBPzXeJ19+rgEEv9juQOmXLNR+YwrbGoqlUizVAYhMYYU8enrgvvMAMC9WHYcyhNLIoZXIXQAxRO520B07iSPMxxAdH19oKrQdnZ7jlkq7GCeRoLmMZEsu7+EiKe60yR7bHGQkyEktwNTs3DNP558sQlknX3WZA6L+gAFNnu42tGY1GCbUmoLRx15ByxpPeIpt96vFabwwvegPWihHSOiEV5qoLvXoxgpbfrTOURJeAidURZux2XbDRWLdtiFwVIJVmX70IDU2S8CzkYYlHiVw2xLgC1YzanYIrAxW6cIuNdfO2KmMzcVHXUiA20lkJ5z98OKl1d5GafKCZXc+qKmBpo+q6nAEJNUM/kqiGJK4tBkfW7t1V13F1AeJBSFlwGpikFlr1Lpcl5qLUZhPsw9Dhx32V+liRrqsaqJbEQ7Bx57r+1iYBYZI1VKx8LJm8SSEO3seMMAknWVzlTF84i4vxXaaDtpEunPAuJ62oSoqxv3xJOlnBUbgYPgQlbHBBrgpuDpCRPbijNbSvvX+HouNTIYSq+ekxPlZY51ceqLBhnA3FiWqaxbAjgHCsXPQIl1YOH4kRrNBoLwM4vNK3gbM4QNxpiHRBSJ5sNHPUY6+V3oJjCyoUasAMMZeiA6TkaLakUkVgi59k8w+msxAw82M4JDAW1N4XoruMr52cgPgnMNWpPLM816dqXGsUWSiiCJtzg4UgY8IDZNJUjlSJqLJFuyB7h+n4WMHsxZTBKr9FbSh6o7I8EDle7wQRT+mPc7ZXOJ19R8kDc811qgCl6tEdHKqKsn6jOe6cpTy4M0eGfDkDqHHhlc3asQS6izPOdgCLrOXVX2BArH4njdklSIMmaqrFibXThElEmj8+AdIrripj789HMPzZUhVgUWT9fEfNS16ddchscowonxSHj0hUfmlPGx6I0iW3MYfVBkfGOS4ZYpLNjNV7wuoB85tQQq84OvEQvdsn+7i5Bbr9giEXxs26Exm64hoSTHb3jDtlS0nc7Lu0i7xgrtiE4av3YT0XrmnKMrx0wxOd2fd0rUldFHSZxIBagF+Mj4cejH6ULIjQpqmNQiLVfw3TknZIgvauIOWyQAmRKOay751CaWNQnNvZcWIPXoMr0tcZCQM9qGkGDyoBCrKNmcKdJaMpuJnNMfoO4AFlSzlceceeUWNRCtIZY1QFVlkfcOSKWhTn8EPFojwYAZEgp1X7VE/VcBalWad8JX352TH4sgAmwjmPF2msBYJuw++bl5eXoP1Dj/C/xB97HltXHU8o5QUIHmvuxBUlRyfAP8eO/nTaEe1VBij+gDsqOMVhKdVYvQX9XjD4nVXbTc10GL5UmU9X5pwgDphLH630f2S8FyIx6zWe5cpZYUOMUJ14F2GOqQT6oMltdMvlZhymoP9bsECOCxU5QZXHkIrGwu6F2SK5KvXcdQJVVkrUDzjv+RXXobtAfvUHAgIyoLRMy5fsq3HAK1CpRf/z30JuILdfb7AUgottuvXFx/VTAYf9F/LjWVpkxvyIHVm00T2MSw4WNbHI5kUss2FFqDfddYxLDA2RCHY6wKJJdKHrE3oYc35pdYjiALL5ZXFAhLhQiFmIV1Gi8xqxpfeQfkIFNK6Vp0VRVmaYgQ4uR/DrNMW/I5Q9Y+7lF+mpTprt0YWIhH2RjEu+aqLxXjC2HTo3KTB4r1cYIjVhtDmPqXGJDLsfAmtvkLxdlm/BS+mMNLEyixpemlNkdsNZfLH5wQ6nWKE0s1FvZNhT7qyGXPJimmQ0pNXakjn6IY/ygfDaFhlyCYCLVD2pFrM0AgQHDGN+GXAJgIlViU7BIJhZ2CH1Lf0uBXD4depv4nMvvLASspS2pTHk1edKb1cgTJJg5Grhqh37iKc41YXg40tDf5TxHqtdOr6Glo24wtC0eyK1uKAI8JRw3ZGb1OZ+JGPMpnVTwk2M4+gNHt2cWYqn/b27CVOsd5SkXX2A+ZcQ27IBz+tfQok4+Db1AP5uqiHxgjX4ykWrFORCUTWMpfpWscLODKkwc5QSK9CbM68zqgrDOK8SF9Zg0l8LC/Wq01wFYi18hk0pxaywDAc2lqjjetgzgS02Yx/qJbZZEiKXkyKWQBLfeDscCmL2xwFxF0R24GLGULLkUApujKkyAOAf0UhgJnaoWD+uIEksdyGVbtpGFaYU6FRuTNxBer6F0rFCcWAaMQdRLWIBgUZ4MQoB2IDxKmCX4WQTOiKUOizdm7u5yCpNSmURwprEDMnF3vDnFBlrK2UPnlFjqsJgzR0PLV/itWSgkw/338ZLwPU+RIJPh9P6dE0sd/K4JYWCBDRJsJHYvV04/nPBe6uXigTL4gRCN89yrF2IZODKNl7DBuJY5RpXo1yNVCHhYOkhkGzJ1PN6bU9N3Cq/EUocneiLstJZFcmbUnibcubKeW8daKA8LaCmvYRjvxDJYrrdDxG18POFVwAZxvSBOQQVDLOUm5lVVOIlNlUFQxDJAkHAUmHkMEQtoqeCCw0ESywDOvU1zsKoiAaGCDQYHTSyDhmB7BE8ogyiIZQCCDR0FFkOCDvSOY0pXRUUsAweJ2lAQbYI9SmIZYBdpcm1V0WKrVK4zmF1eWURNrDQQaO1HSjJDpllV6ssqQ6w0Uvm5Pt5DC7pukEqaucxbukQliXUKVBR0QLJbD/GxBVJEc+QjK19WXQtinQPI9g5kU6l3Su4vnVs0jrZ+f67l0TWl1H9BJzccicdKnQAAAABJRU5ErkJggg==";

	/// <summary>
	/// Outgoing notification channel; handlers call it after the upsert, so clients are told about
	/// state that is already stored.
	/// </summary>
	private readonly INotification _context;
	/// <summary>
	/// Source of the current DeviceInfo records; handlers filter its whole result with
	/// SingleOrDefault or Single on ResponseId.
	/// </summary>
	private readonly IReadModelReader<DeviceInfo> _reader;
	private readonly IReadModelWriter<DeviceInfo> _writer;

	/// <summary>
	/// The logger, subscription and mediator go to the base class; the remaining dependencies are
	/// kept for the handlers.
	/// </summary>
	public DeviceResponsesReadModelBuilder(
		ILogger<DeviceResponsesReadModelBuilder> logger,
		ICatchupSubscriptionHandler subscription,
		INotification context,
		IReadModelWriter<DeviceInfo> writer,
		IReadModelReader<DeviceInfo> reader,
		IAggregatePositionRepository<DeviceResponsesReadModelBuilder> position,
		IMediator mediator)
		: base(subscription, logger, mediator)
	{
		_context = context;
		_writer = writer;
		_reader = reader;

		// Gives the base class the position store and the five aggregate types whose events this
		// projection reads, keyed to this builder's type.
		Register(position, new ProjectionSettings(new List<Type>
		{
			typeof(DeviceAggregate),
			typeof(DeviceSettingsAggregate),
			typeof(ChannelAggregate),
			typeof(ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.ExperimentExecutionAggregate),
			typeof(ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.ExperimentExecutionChannelAggregate)
		}, typeof(DeviceResponsesReadModelBuilder)));

		// Events from those aggregates that have no handler registered below fall through to
		// HandleDeviceAsync.
		subscription.NotProcessedCallback = HandleDeviceAsync;

		// Each registration picks the HandleAsync overload whose parameter matches the generic
		// event type; adding an event needs both a registration here and a matching overload.
		subscription.RegisterEventHandler<TesterTypeChanged>(HandleAsync);
		subscription.RegisterEventHandler<DevicePictureChanged>(HandleAsync);
		subscription.RegisterEventHandler<DeviceInfoChanged>(HandleAsync);
		subscription.RegisterEventHandler<NominalTemperatureChanged>(HandleAsync);

		// Settings events identify the device by AggregateId and update VersionNumber, while
		// device events update DeviceVersionNumber; the two counters are tracked separately.
		subscription.RegisterEventHandler<DeviceSettingsCreated>(HandleAsync);
		subscription.RegisterEventHandler<DeviceNameChanged>(HandleAsync);
		subscription.RegisterEventHandler<DeviceConnectionSettingChanged>(HandleAsync);
		subscription.RegisterEventHandler<DeviceSettingsDeleted>(HandleAsync);

		// Channel events carry the owning device in DeviceId and the channel in AggregateId.
		subscription.RegisterEventHandler<ChannelCreated>(HandleAsync);
		subscription.RegisterEventHandler<ChannelUnavailable>(HandleAsync);
		subscription.RegisterEventHandler<BoardInfoChanged>(HandleAsync);
		subscription.RegisterEventHandler<CellInserted>(HandleAsync);
		subscription.RegisterEventHandler<CellRemoved>(HandleAsync);
		subscription.RegisterEventHandler<CapabilitiesChanged>(HandleAsync);
		subscription.RegisterEventHandler<ChannelAvailable>(HandleAsync);
		subscription.RegisterEventHandler<ChannelRemoved>(HandleAsync);
		subscription.RegisterEventHandler<ChannelTypeChanged>(HandleAsync);
		subscription.RegisterEventHandler<ExperimentContext.Aggregates.ExperimentExecutions.Events.ExperimentExecutionCreated>(HandleAsync);
		subscription.RegisterEventHandler<ExperimentContext.Aggregates.ExperimentExecutionChannels.Events.StateChangedCellExecution>(HandleAsync);
	}

	/// <summary>
	/// Records whether the channel's hardware was found and recounts the device's channels. Nothing
	/// happens when either the device or the channel is unknown. No channel-specific message is
	/// sent, only the counter message from CalculateChannelsAsync.
	/// </summary>
	private async Task HandleAsync(ChannelTypeChanged @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

		var deviceInfo = device?.ChannelInfos.SingleOrDefault(item => item.ChannelId == @event.AggregateId);

		if (deviceInfo != null)
		{
			// Channels whose type is NoHardware drop out of every counter in CalculateChannelsAsync.
			deviceInfo.HardwareDiscovered = @event.Type != ChannelType.NoHardware;

			await CalculateChannelsAsync(device).ConfigureAwait(false);
			await _writer.UpsertAsync(device).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Hard removal: the entry leaves ChannelInfos entirely, unlike ChannelUnavailable, which keeps
	/// it with IsRemoved set.
	/// </summary>
	private async Task HandleAsync(ChannelRemoved @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

		if (device != null)
		{
			var channelInfo = device.ChannelInfos.SingleOrDefault(item => item.ChannelId == @event.AggregateId);

			if (channelInfo != null)
			{
				// The entry is removed before recounting, so the new counters no longer include
				// this channel.
				device.ChannelInfos.Remove(channelInfo);
				await CalculateChannelsAsync(device).ConfigureAwait(false);

				await _writer.UpsertAsync(device).ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// Sets whether the channel can run scripts. CalculateChannelsAsync only counts channels with
	/// CanExecuteScript, so this flag decides whether the channel appears in any counter.
	/// </summary>
	private async Task HandleAsync(CapabilitiesChanged @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

		if (device != null)
		{
			// Single throws if the device is known but this channel is not in its list.
			var channelInfo = device.ChannelInfos.Single(item => item.ChannelId == @event.AggregateId);
			// True when at least one capability in the event is a ChannelExecuteScriptCapability;
			// an empty capability list yields false.
			channelInfo.CanExecuteScript = @event.ChannelCapabilities.OfType<ChannelExecuteScriptCapability>().Any();

			await CalculateChannelsAsync(device).ConfigureAwait(false);
			await _writer.UpsertAsync(device).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Stores the tester type as a display string produced by ConvertTesterTyp, not as the enum
	/// value. Channel counters do not change.
	/// </summary>
	private async Task HandleAsync(TesterTypeChanged @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);

		if (device != null)
		{
			device.TesterType = ConvertTesterTyp(@event.TesterType);
			device.DeviceVersionNumber = @event.VersionNumber;

			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DeviceTesterTypeChangedMessage { DeviceId = device.ResponseId, TesterType = device.TesterType, DeviceVersionNumber = device.DeviceVersionNumber }).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Clears the cell from the channel. The notification is built after the reset, so it carries
	/// IsOccupied false and an empty CellTag.
	/// </summary>
	private async Task HandleAsync(CellRemoved @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

		if (device != null)
		{
			var channelInfo = device.ChannelInfos.SingleOrDefault(item => item.ChannelId == @event.AggregateId);
			if (channelInfo != null)
			{
				channelInfo.IsOccupied = false;
				// Guid.Empty and string.Empty are the "no cell" values; CellInserted sets real
				// ones.
				channelInfo.CellId = Guid.Empty;
				channelInfo.CellTag = string.Empty;

				// Recounting drops this channel from NumberOfOccupiedChannels and raises
				// NumberOfFreeChannels by one, if it can execute scripts.
				await CalculateChannelsAsync(device).ConfigureAwait(false);

				await _writer.UpsertAsync(device).ConfigureAwait(false);

				await _context.NotifyAsync(new DeviceChannelCellStateChangedMessage
				{
					CellTag = channelInfo.CellTag,
					ChannelId = channelInfo.ChannelId,
					DeviceId = device.ResponseId,
					IsOccupied = channelInfo.IsOccupied,
					IsTesting = channelInfo.IsTesting
				}).ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// Marks the channel as holding the inserted cell. Unlike CellRemoved, Single throws when the
	/// channel id is not in the device's list.
	/// </summary>
	private async Task HandleAsync(CellInserted @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

		if (device != null)
		{
			var channel = device.ChannelInfos.Single(item => item.ChannelId == @event.AggregateId);
			channel.IsOccupied = true;
			channel.CellId = @event.CellId;
			channel.CellTag = @event.CellTag;

			await CalculateChannelsAsync(device).ConfigureAwait(false);

			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DeviceChannelCellStateChangedMessage
			{
				CellTag = channel.CellTag,
				ChannelId = channel.ChannelId,
				DeviceId = device.ResponseId,
				IsOccupied = channel.IsOccupied,
				IsTesting = channel.IsTesting
			}).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Marks every device and channel referenced by the new experiment execution as busy, then
	/// recounts and stores each device once.
	/// </summary>
	private async Task HandleAsync(ExperimentContext.Aggregates.ExperimentExecutions.Events.ExperimentExecutionCreated @event)
	{
		// Flattens the cells of all cell groups, then groups them by the cell's DeviceId. Each
		// group lists the channel ids of that device's cells, paired with the execution's id.
		// Example: cells on (D1, C1), (D1, C2) and (D2, C5) give D1 → {C1, C2} and D2 → {C5}.
		var devicesInExperiment = @event.CellGroups.SelectMany(cellGroup => cellGroup.Cells, (cellGroup, cell) => new { cellGroup, cell }).GroupBy(item => item.cell.DeviceId, (deviceId, cellGroupCells) => new { DeviceId = deviceId, ChannelIdsInUse = cellGroupCells.Select(cell => new { ChannelId = cell.cell.ChannelId, ExperimentId = @event.AggregateId }) });

		// ToList evaluates the grouping once before the loop; otherwise the deferred query would
		// be re-run by each later enumeration.
		foreach (var deviceInfo in devicesInExperiment.ToList())
		{
			// Single throws when a device in the experiment has no DeviceInfo record, so the
			// record must already exist.
			var device = _reader.Get().Single(item => item.ResponseId == deviceInfo.DeviceId);
			// The flag is set even when none of the device's known channels match below.
			device.IsExperimentRunning = true;

			// Only channels present both in the read model and in the experiment are updated;
			// experiment channels the model does not know are skipped.
			var channelInfoIds = device.ChannelInfos.Select(item => item.ChannelId).Intersect(deviceInfo.ChannelIdsInUse.Select(item => item.ChannelId));

			foreach (var channelInfoId in channelInfoIds)
			{
				var channelInfo = device.ChannelInfos.Single(item => item.ChannelId == channelInfoId);
				// Single requires the channel id to appear once among that device's cells; a
				// second cell on the same channel makes it throw.
				var idAndExperimentId = deviceInfo.ChannelIdsInUse.Single(item => item.ChannelId == channelInfoId);

				channelInfo.IsTesting = true;
				channelInfo.ExperimentId = idAndExperimentId.ExperimentId;

				// One testing-state message goes out per channel before the device is recounted
				// and stored.
				await _context.NotifyAsync(new DeviceChannelTestingStateChangedMessage
				{
					ChannelId = channelInfo.ChannelId,
					DeviceId = device.ResponseId,
					ExperimentId = channelInfo.ExperimentId,
					IsTesting = channelInfo.IsTesting
				}).ConfigureAwait(false);
			}

			// The counter message and the upsert happen once per device, after all of its channels
			// are marked.
			await CalculateChannelsAsync(device).ConfigureAwait(false);
			await _writer.UpsertAsync(device).ConfigureAwait(false);
		}

	}

	/// <summary>
	/// Only the Stopped state is acted on; other states leave the read model untouched.
	/// </summary>
	private async Task HandleAsync(ExperimentContext.Aggregates.ExperimentExecutionChannels.Events.StateChangedCellExecution @event)
	{
		if (@event.SimpleState == ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.ExperimentExecutionSimpleState.Stopped)
		{
			var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

			var channelInfo = device?.ChannelInfos.SingleOrDefault(item => item.ChannelId == @event.ChannelId);

			if (channelInfo != null)
			{
				// Logs the channel id, not the device id.
				Logger.LogTrace("Setting Channel-State to Testing = false. Channel : {DeviceId}", @channelInfo.ChannelId);

				channelInfo.IsTesting = false;
				// The experiment id is cleared here, so the notification below carries Guid.Empty
				// and not the experiment that stopped.
				channelInfo.ExperimentId = Guid.Empty;
				await CalculateChannelsAsync(device).ConfigureAwait(false);
				// Recomputed from all channels: the device stays marked running while any other
				// channel is still testing. Example: two testing channels, one stops → still true;
				// the last one stops → false.
				device.IsExperimentRunning = device.ChannelInfos.Any(item => item.IsTesting);

				Logger.LogTrace("Setting Is ExperimentRunning = {IsExperimentRunning}. Device : {DeviceId}", device.IsExperimentRunning, device.ResponseId);

				await _writer.UpsertAsync(device).ConfigureAwait(false);

				await _context.NotifyAsync(new DeviceChannelTestingStateChangedMessage
				{
					ChannelId = channelInfo.ChannelId,
					DeviceId = device.ResponseId,
					ExperimentId = channelInfo.ExperimentId,
					IsTesting = channelInfo.IsTesting
				}).ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// Fallback for events without a registered handler. It uses the aggregate type name to choose
	/// which version counter on the record follows the event. Events from other aggregates, or for
	/// devices not in the read model, complete without changes.
	/// </summary>
	private Task HandleDeviceAsync(IAggregateEvent @event)
	{
		switch (@event.Identification.TypeName)
		{
			case nameof(DeviceAggregate):
				{
					var deviceInfo = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);

					if (deviceInfo != null)
					{
						deviceInfo.DeviceVersionNumber = @event.VersionNumber;

						// The upsert task is returned rather than awaited, so the caller's await
						// covers the write.
						return _writer.UpsertAsync(deviceInfo);
					}

				}

				break;
			case nameof(DeviceSettingsAggregate):
				{
					var deviceInfo = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);

					if (deviceInfo != null)
					{
						// Settings aggregates advance VersionNumber, matching the settings
						// handlers, not DeviceVersionNumber.
						deviceInfo.VersionNumber = @event.VersionNumber;

						return _writer.UpsertAsync(deviceInfo);
					}
				}

				break;
		}

		return Task.CompletedTask;
	}

	/// <summary>
	/// Creates the device record from the settings event with zero counters, the default picture
	/// and an unknown tester type. Upsert means a replay of the same event overwrites rather than
	/// duplicates the record.
	/// </summary>
	private async Task HandleAsync(DeviceSettingsCreated @event)
	{
        // TesterType.Unknown.ToString() produces the same text as ConvertTesterTyp's Unknown
        // branch, so later comparisons see one consistent value.
        var device = new DeviceInfo(@event.AggregateId, @event.VersionNumber, 0, @event.DeviceName, DefaultBase64Picture, @event.ConnectionSetting, 0, 0, 0, 0, 0, false, true, TesterType.Unknown.ToString());

        await _writer.UpsertAsync(device).ConfigureAwait(false);

		await _context.NotifyAsync(new DeviceCreatedMessage
		{
			Base64Picture = device.Base64Picture,
			ConnectionSetting = device.ConnectionSetting,
			DeviceId = device.ResponseId,
			DeviceName = device.DeviceName,
			TesterType = device.TesterType,
			DeviceVersionNumber = device.DeviceVersionNumber
		}).ConfigureAwait(false);
	}

	/// <summary>
	/// Replaces the stored picture and advances DeviceVersionNumber, because the picture belongs to
	/// the device aggregate.
	/// </summary>
	private async Task HandleAsync(DevicePictureChanged @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);

		if (device != null)
		{
			device.Base64Picture = @event.Base64Picture;
			device.DeviceVersionNumber = @event.VersionNumber;

			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DevicePictureChangedMessage
			{
				Base64Picture = device.Base64Picture,
				DeviceId = device.ResponseId,
				DeviceVersionNumber = device.DeviceVersionNumber
			}).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Stores the target temperature and whether temperature control is on, then notifies both
	/// together with the new device version.
	/// </summary>
	private async Task HandleAsync(NominalTemperatureChanged @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);

		if (device != null)
		{
			device.NominalTemperature = @event.NominalTemperature;
			device.IsTemperatureControlled = @event.ControlTemperature;
			device.DeviceVersionNumber = @event.VersionNumber;

			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DeviceNominalTemperatureChangedMessage
			{
				DeviceId = device.ResponseId,
				NominalTemperature = device.NominalTemperature,
				DeviceVersionNumber = device.DeviceVersionNumber,
				IsTemperatureControlled = device.IsTemperatureControlled
			}).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// The name belongs to the settings aggregate, so VersionNumber is advanced here, not
	/// DeviceVersionNumber.
	/// </summary>
	private async Task HandleAsync(DeviceNameChanged @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);

		if (device != null)
		{
			device.VersionNumber = @event.VersionNumber;
			device.DeviceName = @event.DeviceName;

			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DeviceNameChangedMessage
			{
				DeviceId = device.ResponseId,
				DeviceName = device.DeviceName,
				VersionNumber = device.VersionNumber
			}).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Like DeviceNameChanged, this advances VersionNumber and notifies with the full stored
	/// connection setting.
	/// </summary>
	private async Task HandleAsync(DeviceConnectionSettingChanged @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);

		if (device != null)
		{
			device.VersionNumber = @event.VersionNumber;
			device.ConnectionSetting = @event.DeviceConnectionSetting;

			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DeviceConnectionSettingsChangedMessage
			{
				ConnectionSettings = device.ConnectionSetting,
				DeviceId = device.ResponseId,
				VersionNumber = device.VersionNumber
			}).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Deletes the record. Single throws when the device is not in the read model. The message sent
	/// afterwards carries only the id.
	/// </summary>
	private async Task HandleAsync(DeviceSettingsDeleted @event)
	{
		await _writer.DeleteAsync(_reader.Get().Single(item => item.ResponseId == @event.AggregateId)).ConfigureAwait(false);

		await _context.NotifyAsync(new UpdateDeviceMessage
		{
			DeviceId = @event.AggregateId
		}).ConfigureAwait(false);
	}

	/// <summary>
	/// Copies controller versions, OS version, address and host name onto the record as a group and
	/// notifies them together.
	/// </summary>
	private async Task HandleAsync(DeviceInfoChanged @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.AggregateId);

		if (device != null)
		{
			device.ControllerTargetVersion = @event.ControllerTargetVersion;
			device.ControllerCurrentVersion = @event.ControllerCurrentVersion;
			device.OsVersion = @event.OsVersion;
			device.IpAddress = @event.IpAddress;
			device.Hostname = @event.Hostname;
			device.DeviceVersionNumber = @event.VersionNumber;

			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DeviceInfoChangedMessage
			{
				Hostname = device.Hostname,
				ControllerTargetVersion = device.ControllerTargetVersion,
				ControllerCurrentVersion = device.ControllerCurrentVersion,
				DeviceId = device.ResponseId,
				IpAddress = device.IpAddress,
				OsVersion = device.OsVersion,
				DeviceVersionNumber = device.DeviceVersionNumber
			}).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Stores the board and firmware details of one channel. These fields do not feed any counter,
	/// so the channels are not recounted here.
	/// </summary>
	private async Task HandleAsync(BoardInfoChanged @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

		if (device != null)
		{
			// Single throws when the channel is not in the device's list.
			var channel = device.ChannelInfos.Single(item => item.ChannelId == @event.AggregateId);
			channel.FirmwareDate = @event.FirmwareDate;
			channel.FirmwareVersion = @event.FirmwareVersion;
			channel.ChannelBoardId = @event.BoardId;
			channel.ChannelBoardRevision = @event.BoardVersion;

			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DeviceChannelBoardInfoChangedMessage
			{
				ChannelId = channel.ChannelId,
				DeviceId = device.ResponseId,
				FirmwareDate = channel.FirmwareDate,
				FirmwareVersion = channel.FirmwareVersion,
				ChannelBoardId = channel.ChannelBoardId,
				ChannelBoardRevision = channel.ChannelBoardRevision
			}).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Soft removal: the entry stays in ChannelInfos with IsRemoved set, so ChannelAvailable or
	/// ChannelCreated can restore it. CalculateChannelsAsync then leaves it out of all counters.
	/// </summary>
	private async Task HandleAsync(ChannelUnavailable @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

		if (device != null)
		{
			var channel = device.ChannelInfos.SingleOrDefault(item => item.ChannelId == @event.AggregateId);

			if (channel != null)
			{
				channel.IsRemoved = true;

				await CalculateChannelsAsync(device).ConfigureAwait(false);
				await _writer.UpsertAsync(device).ConfigureAwait(false);

				await _context.NotifyAsync(new DeviceChannelRemovedMessage
				{
					DeviceId = device.ResponseId,
					ChannelId = channel.ChannelId,
				}).ConfigureAwait(false);
			}
		}
	}

	/// <summary>
	/// Adds the channel to the device's list, or revives an existing entry with the same id instead
	/// of adding a duplicate.
	/// </summary>
	private async Task HandleAsync(ChannelCreated @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

		if (device != null)
		{
            var deviceChannel = device.ChannelInfos.SingleOrDefault(item => item.ChannelId == @event.AggregateId);

            if (deviceChannel == null)
            {
                deviceChannel = new DeviceInfoChannel
                {
                    ChannelId = @event.AggregateId,
					ChannelName = @event.ChannelName,
					ChannelNumber = @event.ChannelNumber,
					IsRemoved = false
				};

                device.ChannelInfos.Add(deviceChannel);
            }
            else
			{
				// An existing entry keeps its stored name and number, so the notification below
				// reports those values, not the event's.
				deviceChannel.IsRemoved = false;
			}

			await CalculateChannelsAsync(device).ConfigureAwait(false);
			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DeviceChannelAddedMessage
			{
				DeviceId = device.ResponseId,
				ChannelId = deviceChannel.ChannelId,
				ChannelName = deviceChannel.ChannelName,
				ChannelNumber = deviceChannel.ChannelNumber
			}).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Reverses ChannelUnavailable. Single requires the channel to exist already, and the client
	/// receives the same added message that ChannelCreated sends.
	/// </summary>
	private async Task HandleAsync(ChannelAvailable @event)
	{
		var device = _reader.Get().SingleOrDefault(item => item.ResponseId == @event.DeviceId);

		if (device != null)
		{
			var channel = device.ChannelInfos.Single(item => item.ChannelId == @event.AggregateId);
			channel.IsRemoved = false;

			await CalculateChannelsAsync(device).ConfigureAwait(false);
			await _writer.UpsertAsync(device).ConfigureAwait(false);

			await _context.NotifyAsync(new DeviceChannelAddedMessage
			{
				DeviceId = device.ResponseId,
				ChannelId = channel.ChannelId,
				ChannelName = channel.ChannelName,
				ChannelNumber = channel.ChannelNumber
			}).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Rebuilds the four counters from the channel list and returns the notification task. Only
	/// channels that are neither removed nor without hardware count, and of those only ones that
	/// can execute scripts. Example: 4 such channels, 3 script-capable, 2 of them occupied and 1
	/// testing → available 3, occupied 2, testing 1, free 3 − 2 = 1. Testing does not reduce the
	/// free count; only occupancy does.
	/// </summary>
	private Task CalculateChannelsAsync(DeviceInfo device)
	{
		// ToList fixes the filtered set once, so the three counts below all use the same snapshot.
		var notDeletedChannels = device.ChannelInfos.Where(item => !item.IsRemoved && item.HardwareDiscovered).ToList();
		device.NumberOfAvailableChannels = notDeletedChannels.Count(item => item.CanExecuteScript);
		device.NumberOfTestingChannels = notDeletedChannels.Where(item => item.CanExecuteScript).Count(item => item.IsTesting);
		device.NumberOfOccupiedChannels = notDeletedChannels.Where(item => item.CanExecuteScript).Count(item => item.IsOccupied);
		device.NumberOfFreeChannels = device.NumberOfAvailableChannels - device.NumberOfOccupiedChannels;

		return _context.NotifyAsync(new DeviceNumberOfChannelsChangedMessage
		{
			DeviceId = device.ResponseId,
			NumberOfAvailableChannels = device.NumberOfAvailableChannels,
			NumberOfFreeChannels = device.NumberOfFreeChannels,
			NumberOfOccupiedChannels = device.NumberOfOccupiedChannels,
			NumberOfTestingChannels = device.NumberOfTestingChannels
		});
	}

	/// <summary>
	/// Maps the tester enum to the label stored in TesterType. Unknown and any unlisted value give
	/// the enum name; I16 and X give fixed labels.
	/// </summary>
	private static string ConvertTesterTyp(TesterType type)
	{
		return type switch
		{
			TesterType.Unknown => nameof(TesterType.Unknown),
			TesterType.I16 => "PAT-Tester i-16",
			TesterType.X => "PAT-Tester x-8",
			_ => nameof(TesterType.Unknown),
		};
	}
}
