/*
 * A Blazor page at /controllers lists PAT-Tester controllers in a searchable, paged grid that is
 * fed by a subscription data provider. Selecting a row in the grid writes _selectedItems, and the
 * toolbar reads that same array to enable its buttons and to choose which controller an action
 * targets. Disconnect and trust each ask for confirmation in a dialog and then send a command
 * through the error-handled server connection. Connect and update open their own dialogs and only
 * log the outcome. Each dialog is captured as a component reference while rendering, so the
 * handlers need one completed render first. ControllerLink renders a controller's name as a link
 * to its page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.WebUi.Domains.Controllers.Controls;
using SollaRix.Server.WebUi.Shared.Layout;
using SollaRix.Server.WebUi.Domains.Controllers.CreateConnections;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Documentations;
using SollaRix.Server.WebUi.Shared.Controls.Links;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Domains.Controllers
{
	/// <summary>
	/// Keep this route in step with BuildNavigationPath, which returns the same literal for callers
	/// that navigate here.
	/// </summary>
	[Route("/controllers")]
	public class ControllerList : ComponentBase, IDisposable
	{
		[Inject]
		private IElNavigationService NavigationService { get; set; } = default!;

		[Inject]
		private ILogger<ControllerList> Logger { get; set; } = default!;

		[Inject]
		private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;

		/// <summary>
		/// Shapes its queries through the QueryFactory set in OnInitialized, and the component
		/// disposes it in Dispose.
		/// </summary>
		[Inject]
		private ElGridSubscriptionDataProvider<RuntimeControllerStateDto> DataProvider { get; set; } = default!;

		public static string BuildNavigationPath()
		{
			return "/controllers";
		}

		/// <summary>
		/// Starts as an empty array rather than null, so the Length and Any checks in the toolbar
		/// work before anything is selected. Only the grid's SelectedItemsChanged callback replaces
		/// it.
		/// </summary>
		private RuntimeControllerStateDto[] _selectedItems = Array.Empty<RuntimeControllerStateDto>();
		/// <summary>
		/// Null when nothing is selected; with several rows selected it is the first of them.
		/// </summary>
		private RuntimeControllerStateDto? SelectedItem => _selectedItems.FirstOrDefault();

		/// <summary>
		/// Both flags fall back to false when there is no selection or the calculated values are
		/// missing, which keeps the Update and Trust buttons disabled.
		/// </summary>
		private bool SelectedControllerUpdatePossible => SelectedItem?.CalculatedControllerValuesDto?.UpdatePossible ?? false;
		private bool SelectedControllerRenewCertNecessary => SelectedItem?.CalculatedControllerValuesDto?.RenewTrustNecessary ?? false;

		private const string PageTitle = "PAT-Tester List";

		/// <summary>
		/// Set by AddComponentReferenceCapture during the first render and null until then; the
		/// handlers that use these fields run only from UI events on already rendered markup.
		/// </summary>
		private ElDialog<RuntimeControllerStateDto, bool> _disconnectDialog = default!;
		private ElDialog<RuntimeControllerStateDto, bool> _trustDialog = default!;
		private ConnectControllerDialog _connectControllerDialog = default!;
		private UpdateControllerDialog _updateControllerDialog = default!;

		/// <summary>
		/// Sequence numbers are fixed literals per call site so the renderer's diff can match
		/// frames between renders. New frames need their own unused numbers, and existing ones
		/// should not be renumbered.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<ElPageTitle>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, PageTitle)));
			builder.CloseComponent();

			builder.OpenComponent<MicrosoftLikeToolbar>(2);
			builder.AddComponentParameter(3, "CssToolbar", "sticky-top");
			builder.AddComponentParameter(4, "ShowBackButton", true);
			builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildToolbarContent);
			builder.CloseComponent();

			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "controller-list__container p-2 bg-white border rounded d-flex flex-column gap-2");
			builder.OpenComponent<ElGrid<RuntimeControllerStateDto>>(8);
			builder.AddComponentParameter(9, "StateStorageKey", "controllers");
			builder.AddComponentParameter(10, "ItemKeySelector", new Func<RuntimeControllerStateDto, Guid>(dto => dto.Id));
			builder.AddComponentParameter(11, "DataProvider", DataProvider);
			builder.AddComponentParameter(12, "ExpandedColSpan", (short)4);
			// Delete disconnects only when exactly one row is selected; with two or more rows
			// selected the key does nothing.
			builder.AddComponentParameter(13, "OnDeleteKey",
				EventCallback.Factory.Create<RuntimeControllerStateDto[]>(this, dtos => dtos.Length == 1 ? OnDeleteAsync(dtos[0]) : Task.CompletedTask));
			builder.AddComponentParameter(14, "OnEnterKey",
				EventCallback.Factory.Create<RuntimeControllerStateDto>(this, dto => OnOpenAsync(dto)));
			builder.AddComponentParameter(15, "OnRowDoubleClick",
				EventCallback.Factory.Create<RuntimeControllerStateDto>(this, dto => OnOpenAsync(dto)));
			builder.AddComponentParameter(16, "Settings", new ElGridSettings { EnableSearch = true, InitialPageSize = 20 });
			builder.AddComponentParameter(17, "SelectedItems", _selectedItems);
			// The callback is created with this component as receiver, so after the assignment the
			// component re-renders and the toolbar's Enabled values are recomputed from the new
			// selection.
			builder.AddComponentParameter(18, "SelectedItemsChanged",
				EventCallback.Factory.Create<RuntimeControllerStateDto[]>(this, (Action<RuntimeControllerStateDto[]>)(value => _selectedItems = value)));
			// These four header cells line up with the four ElGridCell columns in BuildTableRow,
			// so a column added in one place must be added in the other.
			builder.AddAttribute(19, "TableHeadTemplate", (RenderFragment)(headBuilder =>
			{
				headBuilder.AddMarkupContent(0, "<th>Name</th>");
				headBuilder.AddMarkupContent(1, "<th>State</th>");
				headBuilder.AddMarkupContent(2, "<th>Channels</th>");
				headBuilder.AddMarkupContent(3, "<th>Temp.</th>");
			}));
			builder.AddAttribute(20, "TableRowTemplate", (RenderFragment<RuntimeControllerStateDto>)BuildTableRow);
			builder.AddAttribute(21, "ExpandedRowContent", (RenderFragment<RuntimeControllerStateDto>)BuildExpandedRow);
			builder.CloseComponent();
			builder.CloseElement();

			// Disconnect dialog
			builder.OpenComponent<ElDialog<RuntimeControllerStateDto, bool>>(22);
			builder.AddComponentParameter(23, "HideOnConfirm", true);
			builder.AddComponentParameter(24, "ButtonIcon", FontAwesomeIcon.Plug.SetOverlayIcon(FontAwesomeIcon.Slash));
			builder.AddComponentParameter(25, "ButtonText", "Disconnect");
			builder.AddComponentParameter(26, "ButtonColor", ThemeColor.Danger);
			builder.AddComponentParameter(27, "Title", new Func<RuntimeControllerStateDto, string>(_ => "Disconnect"));
			// The template receives the dto passed to ShowAsync in OnDeleteAsync, so the text
			// names the controller being disconnected.
			builder.AddAttribute(28, "BodyTemplate", (RenderFragment<RuntimeControllerStateDto>)(dto => bodyBuilder =>
			{
				bodyBuilder.OpenElement(0, "div");
				bodyBuilder.AddContent(1, "Do you want to disconnect \"");
				bodyBuilder.AddContent(2, dto.Settings?.Name);
				bodyBuilder.AddContent(3, "\"?\nAll experiments on the device will be stopped");
				bodyBuilder.CloseElement();
			}));
			builder.AddComponentReferenceCapture(29, value => _disconnectDialog = (ElDialog<RuntimeControllerStateDto, bool>)value);
			builder.CloseComponent();

			builder.OpenComponent<ElDialog<RuntimeControllerStateDto, bool>>(30);
			// The title and body use the controller's first network address; when there is none,
			// the parentheses stay empty.
			builder.AddComponentParameter(31, "Title", new Func<RuntimeControllerStateDto, string>(dto => $"Trust PAT-Tester {dto.Settings?.Name}"));
			builder.AddComponentParameter(32, "HideOnConfirm", true);
			builder.AddComponentParameter(33, "ButtonIcon", FontAwesomeIcon.FileCertificate);
			builder.AddComponentParameter(34, "ButtonText", "Trust");
			builder.AddAttribute(35, "BodyTemplate", (RenderFragment<RuntimeControllerStateDto>)(dto => bodyBuilder =>
			{
				bodyBuilder.OpenElement(0, "div");
				bodyBuilder.AddContent(1, "A trusted connection to the PAT-Tester is required.\nDo you want to trust ");
				bodyBuilder.AddContent(2, dto.Settings?.Name);
				bodyBuilder.AddContent(3, " (");
				bodyBuilder.AddContent(4, dto.Settings?.NetworkAddresses?.FirstOrDefault());
				bodyBuilder.AddContent(5, ")?\nThe PAT tester will be restarted, and any running scripts on this device will be canceled.");
				bodyBuilder.CloseElement();
			}));
			builder.AddComponentReferenceCapture(36, value => _trustDialog = (ElDialog<RuntimeControllerStateDto, bool>)value);
			builder.CloseComponent();

			// The connect and update dialogs take no parameters here; OnConnectAsync and
			// OnUpdateAsync pass their data through OpenAsync instead.
			builder.OpenComponent<ConnectControllerDialog>(37);
			builder.AddComponentReferenceCapture(38, value => _connectControllerDialog = (ConnectControllerDialog)value);
			builder.CloseComponent();

			builder.OpenComponent<UpdateControllerDialog>(39);
			builder.AddComponentReferenceCapture(40, value => _updateControllerDialog = (UpdateControllerDialog)value);
			builder.CloseComponent();
		}

		private void BuildToolbarContent(RenderTreeBuilder builder)
		{
			builder.OpenComponent<ElLinkButton>(0);
			builder.AddComponentParameter(1, "Text", "Open");
			builder.AddComponentParameter(2, "Icon", FontAwesomeIcon.FolderOpen);
			// Open is enabled only for a single selection. The path is still built from the first
			// item when several are selected and falls back to "#" when none are.
			builder.AddComponentParameter(3, "Enabled", _selectedItems.Length == 1);
			builder.AddComponentParameter(4, "NavigationPath",
				_selectedItems.Any() ? ElNavigationTargets.GetControllerPageNavigationPath(_selectedItems.First()) : "#");
			builder.CloseComponent();

			builder.OpenComponent<ElSeparator>(5);
			builder.CloseComponent();

			builder.OpenComponent<ElButton>(6);
			builder.AddComponentParameter(7, "Text", "Connect");
			builder.AddComponentParameter(8, "Icon", FontAwesomeIcon.Plug);
			// Connect needs no selection and is always enabled.
			builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConnectAsync));
			builder.CloseComponent();

			builder.OpenComponent<ElButton>(10);
			builder.AddComponentParameter(11, "Text", "Disconnect");
			builder.AddComponentParameter(12, "Icon", FontAwesomeIcon.PlugSlash);
			builder.AddComponentParameter(13, "Enabled", _selectedItems.Length == 1);
			// First() would throw on an empty selection, but the button is clickable only when
			// exactly one row is selected.
			builder.AddComponentParameter(14, "OnClick",
				EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteAsync(_selectedItems.First())));
			builder.CloseComponent();

			builder.OpenComponent<ElSeparator>(15);
			builder.CloseComponent();

			builder.OpenComponent<ElButton>(16);
			builder.AddComponentParameter(17, "Text", "Update");
			builder.AddComponentParameter(18, "Icon", FontAwesomeIcon.Upload);
			// Update needs a single selection, a true UpdatePossible flag and an AvailableVersion.
			// OnUpdateAsync reads that version, so the null check here is what normally keeps it
			// from receiving none. The tooltip follows UpdatePossible alone, so its text can end
			// after "Update to version " with no number.
			builder.AddComponentParameter(19, "Enabled",
				_selectedItems.Length == 1 && SelectedControllerUpdatePossible && SelectedItem?.Connection?.AvailableVersion != null);
			builder.AddComponentParameter(20, "ToolTipVisible", SelectedControllerUpdatePossible);
			builder.AddComponentParameter(21, "Tooltip", "Update to version " + SelectedItem?.Connection?.AvailableVersion?.TargetVersion);
			builder.AddComponentParameter(22, "OnClick",
				EventCallback.Factory.Create<MouseEventArgs>(this, () => OnUpdateAsync(_selectedItems.First())));
			builder.CloseComponent();

			builder.OpenComponent<ElButton>(23);
			builder.AddComponentParameter(24, "Text", "Trust Connection");
			builder.AddComponentParameter(25, "ToolTipVisible", SelectedControllerRenewCertNecessary);
			builder.AddComponentParameter(26, "Tooltip",
				"If your PAT-Tester has a new HTTPS certificate, click this button to renew the trust. Otherwise, consult your IT administrator for assistance.");
			// Trust is enabled and coloured as a danger only when RenewTrustNecessary is true for
			// the selected controller.
			builder.AddComponentParameter(27, "Enabled", _selectedItems.Length == 1 && SelectedControllerRenewCertNecessary);
			builder.AddComponentParameter(28, "CssClassButton", SelectedControllerRenewCertNecessary ? "el-color-danger" : "");
			builder.AddComponentParameter(29, "Icon", FontAwesomeIcon.FileCertificate);
			builder.AddComponentParameter(30, "OnClick",
				EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTrustCertAsync(_selectedItems.First())));
			builder.CloseComponent();

			builder.OpenComponent<ElSeparator>(31);
			builder.CloseComponent();

			builder.OpenComponent<ElHelpButton>(32);
			builder.AddComponentParameter(33, "Documentation", DocumentationPaths.server_PAT_Tester_Connection_Connect_PAT_Tester);
			builder.CloseComponent();
		}

		/// <summary>
		/// Each row yields four cells; ResponsiveLabel gives each cell its caption, which can
		/// differ from the header text, for example "Connection" under the "State" header.
		/// </summary>
		private RenderFragment BuildTableRow(RuntimeControllerStateDto dto) => rowBuilder =>
		{
			rowBuilder.OpenComponent<ElGridCell>(0);
			rowBuilder.AddComponentParameter(1, "ResponsiveLabel", "Name");
			rowBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(cellBuilder =>
			{
				cellBuilder.OpenComponent<ControllerLink>(0);
				cellBuilder.AddComponentParameter(1, "RuntimeControllerStateDto", dto);
				cellBuilder.CloseComponent();
			}));
			rowBuilder.CloseComponent();

			rowBuilder.OpenComponent<ElGridCell>(3);
			rowBuilder.AddComponentParameter(4, "ResponsiveLabel", "Connection");
			rowBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(cellBuilder =>
			{
				cellBuilder.OpenComponent<ControllerConnectionState>(0);
				cellBuilder.AddComponentParameter(1, "ConnectionStateDto", dto.Connection);
				cellBuilder.CloseComponent();
			}));
			rowBuilder.CloseComponent();

			rowBuilder.OpenComponent<ElGridCell>(6);
			rowBuilder.AddComponentParameter(7, "ResponsiveLabel", "Channels");
			rowBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(cellBuilder =>
			{
				cellBuilder.AddContent(0, "Testing: ");
				// A missing CalculatedControllerValuesDto renders the null counts as empty text,
				// giving "Testing:  / Occupied:  / Total: ".
				cellBuilder.AddContent(1, dto.CalculatedControllerValuesDto?.NumberOfChannelsTesting);
				cellBuilder.AddContent(2, " / Occupied: ");
				cellBuilder.AddContent(3, dto.CalculatedControllerValuesDto?.NumberOfOccupiedChannels);
				cellBuilder.AddContent(4, " / Total: ");
				cellBuilder.AddContent(5, dto.CalculatedControllerValuesDto?.NumberOfChannelsTotal);
			}));
			rowBuilder.CloseComponent();

			rowBuilder.OpenComponent<ElGridCell>(9);
			rowBuilder.AddComponentParameter(10, "ResponsiveLabel", "Current Temperature");
			// Only the first temperature controller is shown; with none, or with no State, the
			// cell is empty.
			rowBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(cellBuilder =>
				cellBuilder.AddContent(0, dto.State?.TemperatureControllers?.FirstOrDefault()?.Temperature.ToTemperatureString())));
			rowBuilder.CloseComponent();
		};

		/// <summary>
		/// The detail panel always shows the image and general details, and adds the temperature,
		/// channel and hardware boxes only when their data is present.
		/// </summary>
		private RenderFragment BuildExpandedRow(RuntimeControllerStateDto dto) => rowBuilder =>
		{
			rowBuilder.OpenComponent<DetailsRow>(0);
			rowBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(detailsBuilder =>
			{
				detailsBuilder.OpenComponent<ControllerImage>(0);
				detailsBuilder.AddComponentParameter(1, "TesterType", dto.State?.TesterType);
				detailsBuilder.AddComponentParameter(2, "ImageCss", "controller-list__controller-image");
				detailsBuilder.AddComponentParameter(3, "CssClass", "p-3");
				detailsBuilder.CloseComponent();

				detailsBuilder.OpenComponent<DetailsBox>(4);
				detailsBuilder.AddComponentParameter(5, "Title", "Details");
				detailsBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(boxBuilder =>
				{
					boxBuilder.OpenComponent<ControllerGeneralDetails>(0);
					boxBuilder.AddComponentParameter(1, "Dto", dto);
					boxBuilder.CloseComponent();
				}));
				detailsBuilder.CloseComponent();

				// A null CalculatedControllerValuesDto counts as not temperature controlled, so
				// the Temperature box is omitted.
				if (dto.CalculatedControllerValuesDto?.IsTemperatureControlled ?? false)
				{
					detailsBuilder.OpenComponent<DetailsBox>(7);
					detailsBuilder.AddComponentParameter(8, "Title", "Temperature");
					detailsBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(boxBuilder =>
					{
						boxBuilder.OpenComponent<ControllerTemperatureDetails>(0);
						boxBuilder.AddComponentParameter(1, "TemperatureControllerInControllerDto", dto.State?.TemperatureControllers);
						boxBuilder.CloseComponent();
					}));
					detailsBuilder.CloseComponent();
				}

				// True only when State, Channels and at least one channel on a channel board are
				// all present, which is what makes the null-forgiving operators below hold.
				var anyChannelBoard = dto.State?.Channels?.Any(i => i.Board?.IsChannelBoard() == true) == true;
				if (anyChannelBoard)
				{
					var orderedChannels = dto.State!.Channels!.Where(i => i.Board?.IsChannelBoard() == true)
						.OrderBy(i => i.Name).ToList();
					// Channels are ordered by name and split into two boxes. For example, 12
					// channel-board channels give "Channels 1-8" with eight entries and "Channels
					// 9-12" with four. At most 28 channels are listed, because the second group
					// takes only 20.
					var firstGroup = orderedChannels.Take(8).ToList();
					var secondGroup = orderedChannels.Skip(8).Take(20).ToList();
					if (firstGroup.Count > 0)
					{
						detailsBuilder.OpenComponent<DetailsBox>(10);
						detailsBuilder.AddComponentParameter(11, "Title", $"Channels 1-{firstGroup.Count}");
						detailsBuilder.AddAttribute(12, "ChildContent", BuildChannelList(firstGroup));
						detailsBuilder.CloseComponent();
					}
					if (secondGroup.Count > 0)
					{
						detailsBuilder.OpenComponent<DetailsBox>(13);
						detailsBuilder.AddComponentParameter(14, "Title", $"Channels 9-{orderedChannels.Count}");
						detailsBuilder.AddAttribute(15, "ChildContent", BuildChannelList(secondGroup));
						detailsBuilder.CloseComponent();
					}
				}

				// The box is added only when State and EmbeddedComputer are non-null.
				if (dto.State?.EmbeddedComputer != null)
				{
					detailsBuilder.OpenComponent<DetailsBox>(16);
					detailsBuilder.AddComponentParameter(17, "Title", "Hardware Utilization");
					detailsBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(boxBuilder =>
					{
						boxBuilder.OpenComponent<ControllerTechnicalDetails>(0);
						// This lambda runs later, when DetailsBox renders its content, and reads
						// State without a null check because of the check above on the same dto.
						boxBuilder.AddComponentParameter(1, "EmbeddedComputer", dto.State.EmbeddedComputer);
						boxBuilder.CloseComponent();
					}));
					detailsBuilder.CloseComponent();
				}
			}));
			rowBuilder.CloseComponent();
		};

		/// <summary>
		/// Static, because it uses only the list it receives. The sequence numbers repeat on every
		/// loop pass, since they identify the code location and not the item.
		/// </summary>
		private static RenderFragment BuildChannelList(List<ChannelDto> channels) => listBuilder =>
		{
			listBuilder.OpenElement(0, "div");
			listBuilder.AddAttribute(1, "class", "d-flex flex-column gap-1");
			foreach (var channel in channels)
			{
				listBuilder.OpenElement(2, "div");
				listBuilder.AddAttribute(3, "class", "d-flex flex-nowrap gap-1 overflow-hidden");
				listBuilder.OpenElement(4, "span");
				listBuilder.AddAttribute(5, "class", "text-nowrap text-muted");
				// The name passes through TrimStart with each prefix and then Trim before the
				// colon; a null name leaves only the colon.
				listBuilder.AddContent(6, channel.Name?.TrimStart("Channel").TrimStart("Simulated Channel").Trim());
				listBuilder.AddContent(7, ":");
				listBuilder.CloseElement();
				// Only channels currently testing get the green play icon.
				if (channel.IsTesting)
				{
					IconBase playIcon = FontAwesomeIcon.Play.MakeSolid();
					listBuilder.OpenComponent<HxIcon>(8);
					listBuilder.AddComponentParameter(9, "Icon", playIcon);
					listBuilder.AddComponentParameter(10, "CssClass", "el-color-success");
					listBuilder.CloseComponent();
				}
				// The link gets a new CellDto that carries over only the cell's tag and test cell
				// id.
				if (channel.Cell != null)
				{
					listBuilder.OpenComponent<TestCellLink>(11);
					listBuilder.AddComponentParameter(12, "CellDto", new CellDto
					{
						CellTag = channel.Cell?.CellTag,
						TestCellId = channel.Cell?.TestCellId
					});
					listBuilder.AddComponentParameter(13, "CssClass", "text-nowrap");
					listBuilder.CloseComponent();
				}
				listBuilder.CloseElement();
			}
			listBuilder.CloseElement();
		};

		/// <summary>
		/// The factory must be set here, before the first render, because the grid's first data
		/// request builds its query through it. A missing search gives a null SearchString, and a
		/// missing page gives index 0 and size 0.
		/// </summary>
		protected override void OnInitialized()
		{
			base.OnInitialized();
			DataProvider.QueryFactory = (elGridSearch, elGridPage) => new ListController
			{
				SearchString = elGridSearch?.Term,
				CurrentPage = elGridPage?.Index ?? 0,
				PageSize = elGridPage?.Size ?? 0
			};
		}

		/// <summary>
		/// Opens the controller page by Id, for both Enter and row double-click.
		/// </summary>
		private async Task OnOpenAsync(RuntimeControllerStateDto dto)
		{
			await NavigationService.NavigateToControllerPageAsync(dto.Id);
		}

		/// <summary>
		/// A cancelled dialog does nothing. Any exception from the dialog is logged instead of
		/// reaching the renderer. On success, only the name and address from the connection step
		/// are logged.
		/// </summary>
		private async Task OnConnectAsync()
		{
			try
			{
				var dialogResult = await _connectControllerDialog.OpenAsync();
				if (dialogResult.Successful)
				{
					Logger.LogInformation("Controller connected: {Name}, Address: {Address}",
						dialogResult.Value.StepConnectionDetails.Model.PatConnectStatus.Name,
						dialogResult.Value.StepConnectionDetails.Model.PatConnectStatus.NetworkAddress);
				}
			}
			catch (Exception e)
			{
				Logger.LogError(e, "Error opening Connect Controller dialog");
			}
		}

		/// <summary>
		/// The command goes out only when the dialog reports success. Confirming with multiple rows
		/// selected is not possible here, because both callers pass a single controller.
		/// </summary>
		private async Task OnDeleteAsync(RuntimeControllerStateDto dto)
		{
			var result = await _disconnectDialog.ShowAsync(dto).ConfigureAwait(false);
			if (result.Successful)
			{
				await ErrorHandledServerConnection.ExecuteAsync<DisconnectTesterCommand>(new
					DisconnectTesterCommand
					{
						// Disconnects the dto that was confirmed in the dialog.
						Id = dto.Id
					}, "Disconnect PAT-Tester").ConfigureAwait(false);
			}
		}

		/// <summary>
		/// The dialog gets the name, the first network address or a fixed fallback text, and the
		/// current and target versions. Any exception, including one from null Settings or
		/// Connection, is logged and not rethrown.
		/// </summary>
		private async Task OnUpdateAsync(RuntimeControllerStateDto runtimeControllerStateDto)
		{
			try
			{
				var dialogResult = await _updateControllerDialog.OpenAsync( runtimeControllerStateDto.Settings.Name,
					runtimeControllerStateDto.Settings.NetworkAddresses.FirstOrDefault() ?? " todo ",
					runtimeControllerStateDto.Connection.AvailableVersion.CurrentVersion,
					runtimeControllerStateDto.Connection.AvailableVersion.TargetVersion);
				if (dialogResult.Successful)
				{
					Logger.LogInformation("Controller updated: {Name}",
						dialogResult.Value?.Name);
				}
			}
			catch (Exception e)
			{
				Logger.LogError(e, "Error opening Connect Controller dialog");
			}
		}

		/// <summary>
		/// Like OnDeleteAsync, the command is sent only after confirmation, here keyed as
		/// ControllerId.
		/// </summary>
		private async Task OnTrustCertAsync(RuntimeControllerStateDto dto)
		{
			var result = await _trustDialog.ShowAsync(dto).ConfigureAwait(false);
			if (result.Successful)
			{
				await ErrorHandledServerConnection.ExecuteAsync<RenewPatTesterCertificateTrustCommand>(
					new RenewPatTesterCertificateTrustCommand
					{
						ControllerId = dto.Id
					}, "Renew PAT-Tester http trust").ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Releases the injected grid data provider when the page leaves the render tree.
		/// </summary>
		public void Dispose()
		{
			DataProvider.Dispose();
		}
	}
}

namespace SollaRix.Server.WebUi.Shared.Controls.Links
{
	/// <summary>A PAT-Tester's name as a link to its page, with the icon of its tester type.</summary>
	public class ControllerLink : ComponentBase
	{
		/// <summary>
		/// Optional; when null the component renders nothing.
		/// </summary>
		[Parameter] public RuntimeControllerStateDto? RuntimeControllerStateDto { get; set; }
		[Parameter] public string? CssClass { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (RuntimeControllerStateDto is not { } dto)
				return;
			builder.OpenComponent<ElLinkButton>(0);
			builder.AddComponentParameter(1, "Color", ThemeColor.Link);
			builder.AddComponentParameter(2, "Icon", FontAwesomeIcon.Server);
			builder.AddComponentParameter(3, "CssClass", CssClass);
			builder.AddComponentParameter(4, "NavigationPath", ElNavigationTargets.GetControllerPageNavigationPath(dto));
			// Falls back to the Id as text when Settings or its Name is null.
			builder.AddComponentParameter(5, "Text", dto.Settings?.Name ?? dto.Id.ToString());
			builder.CloseComponent();
		}
	}
}
