/*
 * Shows a modal for editing the composition of one cell group in an experiment, and returns each
 * cell's new field list as the dialog result. OpenAsync loads every test cell in the group from
 * the server and picks the build each cell refers to. It splits the composition fields into shared
 * "Group" fields, taken from the leading cell, and per-cell "Cell" fields, then awaits the dialog.
 * While the shared _requestedMaterialContext carries a material command, the body and footer
 * switch to a form for creating that material, and confirming passes the created item back through
 * the context instead of closing. Otherwise confirming joins each cell's fields with the group
 * fields and hides the dialog with that array. OnInitialized creates the shared context and
 * registers the dialog, and the dialog and form references exist only after rendering has captured
 * them.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;
using SollaRix.Server.WebUi.Domains.TestCells.Controls;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.DynamicFields;
using SollaRix.Server.WebUi.Shared.Modals;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Composition;

public partial class CompositionDialog : ComponentBase, IDialog<CompositionDialog.ChangeCompositionDialogRequest, ChangeExperimentCellsCommandTestCellDto[]>
{
	/// <summary>
	/// Created in OnInitialized and passed to descendants through a CascadingValue. A non-null
	/// Material.Command is the single switch between cell-editing mode and create-material mode,
	/// and it is checked anew on every render and on every button click.
	/// </summary>
	private RequestedMaterialContext _requestedMaterialContext = default!;

	/// <summary>
	/// Set by the reference capture in BuildRenderTree, so it is null until the first render.
	/// OpenAsync, OnConfirmCompositionAsync and OnCancelAsync all dereference it.
	/// </summary>
	private ElDialog<ChangeCompositionDialogContext, ChangeExperimentCellsCommandTestCellDto[]> _dialog = default!;
	/// <summary>
	/// Each form reference is captured only while a command of the matching type is rendered. The
	/// matching branch of OnConfirmCompositionAsync calls that form's ConfirmAsync.
	/// </summary>
	private ElectrodeForm _electrodeForm = default!;

	private LowerPlungerForm _lowerPlungerForm = default!;
	private UpperPlungerForm _upperPlungerForm = default!;
	private SealingRingForm _sealingRingForm = default!;
	private MaterialForm _materialForm = default!;
	private InsulationSleeveForm _insulationSleeveForm = default!;
	private ElectrolyteForm _electrolyteForm = default!;

	/// <summary>
	/// OpenAsync issues one GetTestCellQuery per cell through this connection and checks HasError
	/// on each result.
	/// </summary>
	[Inject] private IErrorHandledServerConnection ServerConnection { get; set; } = default!;
	[Inject] private IDialogService DialogService { get; set; } = default!;
	
	/// <summary>
	/// Identifies the experiment and the id of the group whose cells are edited. Cells of every
	/// other group are ignored.
	/// </summary>
	public record ChangeCompositionDialogRequest(ExperimentDto Experiment, Guid CellGroupId)
		: IDialogRequest<ChangeExperimentCellsCommandTestCellDto[]>;

	/// <summary>
	/// Travels through ElDialog.ShowAsync into the footer and body templates and the confirm
	/// handler. It is built once per OpenAsync call.
	/// </summary>
	public record ChangeCompositionDialogContext
	{
		public required ChangeCompositionDialogRequest Request { get; set; }
		public required ExperimentTestCellDto[] ViewModel { get; set; } = default!;
		
		/// <summary>
		/// "Group" fields of the leading cell's build. They are edited once and appended to every
		/// cell by CreateNewCellsComposition.
		/// </summary>
		public required IDynamicField[] GroupFields { get; set; } = default!;
		
		/// <summary>
		/// One entry per loaded cell, in group order. Each Composition holds only that build's
		/// "Cell" fields.
		/// </summary>
		public required ExperimentTestCellDto[] TestCellsWithOnlyCellFields { get; set; } = default!;
	}

	/// <summary>
	/// Renders a large, scrollable dialog with a static backdrop that goes fullscreen below
	/// extra-large widths. The footer and body templates each test the requested-material command,
	/// so both follow the same mode.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<ElDialog<CompositionDialog.ChangeCompositionDialogContext, ChangeExperimentCellsCommandTestCellDto[]>>(0);
		__builder.AddComponentParameter(1, "TitleCss", "h5");
		__builder.AddComponentParameter(2, "TextCss", "");
		__builder.AddComponentParameter(3, "Backdrop", Havit.Blazor.Components.Web.Bootstrap.ModalBackdrop.Static);
		__builder.AddComponentParameter(4, "Scrollable", true);
		__builder.AddComponentParameter(5, "Title", (System.Func<CompositionDialog.ChangeCompositionDialogContext, string>) ((_) => "Cell Composition"));
		__builder.AddComponentParameter(6, "OnConfirmClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<CompositionDialog.ChangeCompositionDialogContext>(this, OnConfirmCompositionAsync));
		__builder.AddComponentParameter(7, "Size", Havit.Blazor.Components.Web.Bootstrap.ModalSize.Large);
		__builder.AddComponentParameter(8, "Fullscreen", Havit.Blazor.Components.Web.Bootstrap.ModalFullscreen.ExtraLargeDown);
		// Both footer branches call the same OnConfirmCompositionAsync and OnCancelAsync, and only
		// the button text differs. The handlers choose what to do from the command type.
		__builder.AddAttribute(9, "FooterTemplate", (RenderFragment<CompositionDialog.ChangeCompositionDialogContext>) (context => __builder2 =>
		{
			if (_requestedMaterialContext?.Material?.Command != null)
			{
				__builder2.OpenComponent<ElButton>(10);
				__builder2.AddComponentParameter(11, "Text", "Create and Select");
				__builder2.AddComponentParameter(12, "Tooltip", DialogConstants.GetTooltipShortcutOk(true));
				__builder2.AddComponentParameter(13, "Color", ThemeColor.Primary);
				__builder2.AddComponentParameter(14, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async _ => await OnConfirmCompositionAsync(context).ConfigureAwait(false)));
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(15, "\n\t\t\t");
				__builder2.OpenComponent<ElCancelButton>(16);
				__builder2.AddComponentParameter(17, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnCancelAsync));
				__builder2.CloseComponent();
			}
			else
			{
				__builder2.OpenComponent<ElButton>(18);
				__builder2.AddComponentParameter(19, "Text", "OK");
				__builder2.AddComponentParameter(20, "Tooltip", DialogConstants.GetTooltipShortcutOk(true));
				__builder2.AddComponentParameter(21, "Color", ThemeColor.Primary);
				__builder2.AddComponentParameter(22, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async _ => await OnConfirmCompositionAsync(context).ConfigureAwait(false)));
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(23, "\n\t\t\t");
				__builder2.OpenComponent<ElCancelButton>(24);
				__builder2.AddComponentParameter(25, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnCancelAsync));
				__builder2.CloseComponent();
			}
		}));
		// In create-material mode the body shows only the form for the command. Otherwise it shows
		// the cell viewer and the group component viewer.
		__builder.AddAttribute(26, "BodyTemplate", (RenderFragment<CompositionDialog.ChangeCompositionDialogContext>) (context => __builder2 =>
		{
			if (_requestedMaterialContext?.Material?.Command != null)
			{
				__builder2.OpenElement(27, "div");
				__builder2.AddAttribute(28, "class", "d-flex flex-column");
				__builder2.OpenElement(29, "div");
				__builder2.AddAttribute(30, "class", "flex-grow-1 d-flex flex-column");
				// The type checks run in order and the first match wins. A command of another type
				// shows a placeholder, and confirming then falls through to hiding the dialog with
				// the cell composition.
				if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateElectrodeCommand electrodeCommand)
				{
					__builder2.AddMarkupContent(31, "<div class=\"h6\">New Electrode</div>\n\t\t\t\t\t\t");
					__builder2.OpenElement(32, "div");
					__builder2.AddAttribute(33, "class", "composition-dialog__body-composition rounded d-flex flex-column gap-2");
					__builder2.OpenComponent<ElectrodeForm>(34);
					__builder2.AddComponentParameter(35, "Model", electrodeCommand);
					// Stores the rendered form so OnConfirmCompositionAsync can call ConfirmAsync
					// on this instance.
					__builder2.AddComponentReferenceCapture(36, __value => _electrodeForm = (ElectrodeForm)__value);
					__builder2.CloseComponent();
					__builder2.CloseElement();
				}
				else if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateLowerPlungerCommand lowerPlungerCommand)
				{
					__builder2.AddMarkupContent(37, "<div class=\"h6\">New Lower Plunger</div>\n\t\t\t\t\t\t");
					__builder2.OpenElement(38, "div");
					__builder2.AddAttribute(39, "class", "composition-dialog__body-composition rounded d-flex flex-column gap-2");
					__builder2.OpenComponent<LowerPlungerForm>(40);
					__builder2.AddComponentParameter(41, "Model", lowerPlungerCommand);
					__builder2.AddComponentReferenceCapture(42, __value => _lowerPlungerForm = (LowerPlungerForm)__value);
					__builder2.CloseComponent();
					__builder2.CloseElement();
				}
				else if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateUpperPlungerCommand upperPlungerCommand)
				{
					__builder2.AddMarkupContent(43, "<div class=\"h6\">New Upper Plunger</div>\n\t\t\t\t\t\t");
					__builder2.OpenElement(44, "div");
					__builder2.AddAttribute(45, "class", "composition-dialog__body-composition rounded d-flex flex-column gap-2");
					__builder2.OpenComponent<UpperPlungerForm>(46);
					__builder2.AddComponentParameter(47, "Model", upperPlungerCommand);
					__builder2.AddComponentReferenceCapture(48, __value => _upperPlungerForm = (UpperPlungerForm)__value);
					__builder2.CloseComponent();
					__builder2.CloseElement();
				}
				else if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateSealingRingCommand sealingRingCommand)
				{
					__builder2.AddMarkupContent(49, "<div class=\"h6\">New Sealing Ring</div>\n\t\t\t\t\t\t");
					__builder2.OpenElement(50, "div");
					__builder2.AddAttribute(51, "class", "composition-dialog__body-composition rounded d-flex flex-column gap-2");
					__builder2.OpenComponent<SealingRingForm>(52);
					__builder2.AddComponentParameter(53, "Model", sealingRingCommand);
					__builder2.AddComponentReferenceCapture(54, __value => _sealingRingForm = (SealingRingForm)__value);
					__builder2.CloseComponent();
					__builder2.CloseElement();
				}
				else if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateMaterialCommand materialCommand)
				{
					__builder2.AddMarkupContent(55, "<div class=\"h6\">New Material</div>\n\t\t\t\t\t\t");
					__builder2.OpenElement(56, "div");
					__builder2.AddAttribute(57, "class", "composition-dialog__body-composition rounded d-flex flex-column gap-2");
					__builder2.OpenComponent<MaterialForm>(58);
					__builder2.AddComponentParameter(59, "Model", materialCommand);
					__builder2.AddComponentReferenceCapture(60, __value => _materialForm = (MaterialForm)__value);
					__builder2.CloseComponent();
					__builder2.CloseElement();
				}
				else if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateElectrolyteCommand electrolyteCommand)
				{
					__builder2.AddMarkupContent(61, "<div class=\"h6\">New Electrolyte</div>\n\t\t\t\t\t\t");
					__builder2.OpenElement(62, "div");
					__builder2.AddAttribute(63, "class", "composition-dialog__body-composition rounded d-flex flex-column gap-2");
					__builder2.OpenComponent<ElectrolyteForm>(64);
					__builder2.AddComponentParameter(65, "Model", electrolyteCommand);
					__builder2.AddComponentReferenceCapture(66, __value => _electrolyteForm = (ElectrolyteForm)__value);
					__builder2.CloseComponent();
					__builder2.CloseElement();
				}
				else if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateInsulationSleeveCommand insulationSleeveCommand)
				{
					__builder2.AddMarkupContent(67, "<div class=\"h6\">New Insulation Sleeve</div>\n\t\t\t\t\t\t");
					__builder2.OpenElement(68, "div");
					__builder2.AddAttribute(69, "class", "composition-dialog__body-composition rounded d-flex flex-column gap-2");
					__builder2.OpenComponent<InsulationSleeveForm>(70);
					__builder2.AddComponentParameter(71, "Model", insulationSleeveCommand);
					__builder2.AddComponentReferenceCapture(72, __value => _insulationSleeveForm = (InsulationSleeveForm)__value);
					__builder2.CloseComponent();
					__builder2.CloseElement();
				}
				else
				{
					__builder2.AddMarkupContent(73, "<div>Missing form to create component.</div>");
				}
				__builder2.CloseElement();
				__builder2.CloseElement();
			}
			else
			{
				__builder2.OpenElement(74, "div");
				__builder2.AddAttribute(75, "class", "composition-dialog__body");
				__builder2.OpenElement(76, "div");
				__builder2.AddMarkupContent(77, "<div class=\"h6\">Test Cells</div>\n\t\t\t\t\t");
				__builder2.OpenElement(78, "div");
				__builder2.AddAttribute(79, "class", "composition-dialog__body-cells rounded");
				// Receives the per-cell DTOs from the context, the same objects
				// CreateNewCellsComposition later reads.
				__builder2.OpenComponent<TestCellsCompositionViewer>(80);
				__builder2.AddComponentParameter(81, "EditMode", true);
				__builder2.AddComponentParameter(82, "TestCellsWithOnlyCellFields", context.TestCellsWithOnlyCellFields);
				__builder2.CloseComponent();
				__builder2.CloseElement();
				__builder2.CloseElement();
				__builder2.AddMarkupContent(83, "\n\n\t\t\t\t");
				// Gives descendants the same context instance whose Material decides this dialog's
				// mode.
				__builder2.OpenComponent<CascadingValue<RequestedMaterialContext>>(84);
				__builder2.AddComponentParameter(85, "Value", _requestedMaterialContext);
				__builder2.AddComponentParameter(86, "ChildContent", (RenderFragment) (__builder3 =>
				{
					__builder3.OpenElement(87, "div");
					__builder3.AddMarkupContent(88, "<div class=\"h6\">Components</div>\n\n\t\t\t\t\t\t");
					__builder3.OpenElement(89, "div");
					__builder3.AddAttribute(90, "class", "composition-dialog__body-composition rounded");
					// Receives the same GroupFields array that CreateNewCellsComposition appends
					// to every cell.
					__builder3.OpenComponent<Domains.TestCells.Controls.TestCellCompositionViewer>(91);
					__builder3.AddComponentParameter(92, "EditMode", true);
					__builder3.AddComponentParameter(93, "GroupFields", context.GroupFields);
					__builder3.CloseComponent();
					__builder3.CloseElement();
					__builder3.CloseElement();
				}));
				__builder2.CloseComponent();
				__builder2.CloseElement();
			}
		}));
		__builder.AddComponentReferenceCapture(94, __value => _dialog = (ElDialog<CompositionDialog.ChangeCompositionDialogContext, ChangeExperimentCellsCommandTestCellDto[]>)__value);
		__builder.CloseComponent();
	}

	/// <summary>
	/// Loads the group's cells one at a time and throws a plain Exception on a failed query, or
	/// when a cell's build number is missing from that cell's builds, so the dialog never opens
	/// with partial data. For example, cells A with build 2 and B with build 1 give two queries and
	/// the list [(A, A's build 2), (B, B's build 1)].
	/// </summary>
	public async Task<IElDialogResult<ChangeExperimentCellsCommandTestCellDto[]>> OpenAsync(ChangeCompositionDialogRequest request)
	{
		// Lazily selects the cells of the requested group and is enumerated once by the foreach.
		// An unmatched group id yields no queries, an empty cell list and, through
		// SingleOrDefault's default, no group fields.
		var groupCopy = request.Experiment.Groups
			.Where(g => g.Id == request.CellGroupId)
			.SelectMany(g => g.Cells)
			.Select(i => i);

		var testCellsCopy = new List<(TestCellDto, CellBuildDto)>();

		foreach (var cell in groupCopy)
		{
			var query = new GetTestCellQuery
			{
				TestCellId = cell.TestCellId,
			};

			// Awaited inside the loop, so each query finishes before the next one starts.
			var result = await ServerConnection.QueryAsync(query).ConfigureAwait(false);
			if (result.HasError)
			{
				throw new Exception($"Failed to load test cell: {cell.TestCellId}");
			}

			var build = result.Value.Builds.FirstOrDefault(i => i.BuildNumber == cell.BuildNumber);
			if (build == null)
			{
				throw new Exception($"Failed to find build number: {cell.BuildNumber} for test cell: {cell.TestCellId}");
			}

			testCellsCopy.Add((result.Value, build));
		}

		// The leading cell decides where the shared group fields come from. Only the TestCellDto
		// half of each pair is passed in.
		var leading = testCellsCopy
			.Select(i => i.Item1)
			.GetLeadingCell();

		// SingleOrDefault throws if the leading cell appears more than once. No cells, or a build
		// without a composition, yields no group fields.
		var groupFields = testCellsCopy
			.SingleOrDefault(i => i.Item1 == leading)
			.Item2?.Composition?.Fields.Where(item => item.Definition.Group == "Group").ToArray() ?? [];
		
		// GetBuildName reads the full field list before the filter keeps only "Cell" fields. For a
		// build with fields Cell:x and Group:y, the DTO composition holds x alone, and any Group
		// field reaches the dialog only from the leading cell.
		var testCellsWithOnlyCellFields = testCellsCopy
			.Select(cellCopy => new ExperimentTestCellDto
			{
				TestCellId = cellCopy.Item1.Id,
				CellTag = cellCopy.Item1.CellTag,
				BuildNumber = cellCopy.Item2.BuildNumber,
				BuildName = cellCopy.Item2.Composition?.Fields.GetBuildName() ?? string.Empty,
				HasPatButton = cellCopy.Item1.HasPatButton,
				TestCellPatCellType = cellCopy.Item1.PatCellType,
				Composition = new TestCellCompositionDto
				{
					Fields = cellCopy.Item2.Composition?.Fields.Where(f => f.Definition.Group == "Cell").ToArray() ?? []
				}
			})
			.ToArray();

		// Completes when the dialog is hidden with a value through HideAsync or is cancelled. The
		// response is converted to the interface result.
		var response = await _dialog.ShowAsync(new()
		{
			Request = request,
			ViewModel = [],
			GroupFields = groupFields,
			TestCellsWithOnlyCellFields = testCellsWithOnlyCellFields,
		}).ConfigureAwait(false);

		return response.ToElDialogResult();
	}
	
	/// <summary>
	/// Builds each cell's fields as its own "Cell" fields followed by the shared group fields,
	/// keeping the group order. For example, 3 cells with 2 cell fields each and 4 group fields
	/// give 3 DTOs of 6 fields, and all of them share the same 4 field objects.
	/// </summary>
	private ChangeExperimentCellsCommandTestCellDto[] CreateNewCellsComposition(ChangeCompositionDialogContext context)
	{
		return context.TestCellsWithOnlyCellFields
			.Select(cell => new ChangeExperimentCellsCommandTestCellDto
			{
				TestCellId = cell.TestCellId,
				Composition = new TestCellCompositionDto
				{
					Fields = (cell.Composition?.Fields ?? [])
						.Concat(context.GroupFields)
						.ToArray()
				}
			})
			.ToArray();
	}

	/// <summary>
	/// In create-material mode, confirms the form that matches the command type and hands the
	/// created item to Material.OnResult, then returns without closing the dialog. Only in
	/// cell-editing mode is the dialog hidden with the new composition, which completes the
	/// ShowAsync awaited in OpenAsync.
	/// </summary>
	private async Task OnConfirmCompositionAsync(ChangeCompositionDialogContext context)
	{
		if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateElectrodeCommand electrodeCommand)
		{
			// Relies on _electrodeForm having been captured, which happens only while this command
			// type is rendered.
			var created = await _electrodeForm.ConfirmAsync(electrodeCommand).ConfigureAwait(false);
			await _requestedMaterialContext.Material.OnResult(created).ConfigureAwait(false);

			return;
		}
		if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateLowerPlungerCommand lowerPlungerCommand)
		{
			var created = await _lowerPlungerForm.ConfirmAsync(lowerPlungerCommand).ConfigureAwait(false);
			await _requestedMaterialContext.Material.OnResult(created).ConfigureAwait(false);
			return;
		}

		if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateUpperPlungerCommand upperPlungerCommand)
		{
			var created = await _upperPlungerForm.ConfirmAsync(upperPlungerCommand).ConfigureAwait(false);
			await _requestedMaterialContext.Material.OnResult(created).ConfigureAwait(false);
			return;
		}
		if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateSealingRingCommand sealingRingCommand)
		{
			var created = await _sealingRingForm.ConfirmAsync(sealingRingCommand).ConfigureAwait(false);
			await _requestedMaterialContext.Material.OnResult(created).ConfigureAwait(false);
			return;
		}
		if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateMaterialCommand materialCommand)
		{
			var created = await _materialForm.ConfirmAsync(materialCommand).ConfigureAwait(false);
			await _requestedMaterialContext.Material.OnResult(created).ConfigureAwait(false);
			return;
		}
		if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateElectrolyteCommand electrolyteCommand)
		{
			var created = await _electrolyteForm.ConfirmAsync(electrolyteCommand).ConfigureAwait(false);
			await _requestedMaterialContext.Material.OnResult(created).ConfigureAwait(false);
			return;
		}
		if (_requestedMaterialContext?.Material?.Command is CreateOrUpdateInsulationSleeveCommand insulationSleeveCommand)
		{
			var created = await _insulationSleeveForm.ConfirmAsync(insulationSleeveCommand).ConfigureAwait(false);
			await _requestedMaterialContext.Material.OnResult(created).ConfigureAwait(false);
			return;
		}
		
		// Runs when no material command is active, or when the command is of none of the handled
		// types.
		var dto = CreateNewCellsComposition(context);
		await _dialog.HideAsync(dto).ConfigureAwait(false);
	}

	/// <summary>
	/// In create-material mode, cancel only clears Material, which leaves that mode while the
	/// dialog stays open. Otherwise it cancels the whole dialog.
	/// </summary>
	private Task OnCancelAsync()
	{
		if (_requestedMaterialContext?.Material?.Command != null)
		{
			_requestedMaterialContext.Material = null;
			return Task.CompletedTask;
		}

		return _dialog.CancelAsync();
	}

	/// <summary>
	/// The context callback asks the dialog to select its first element after the next render and
	/// then re-renders this component. Registration hands this instance to DialogService.
	/// </summary>
	protected override void OnInitialized()
	{
		_requestedMaterialContext = new(() =>
		{
			_dialog.RequestSelectFirstOnAfterRender();
			StateHasChanged();
		});

		DialogService.RegisterDialog(this);
	}
}
