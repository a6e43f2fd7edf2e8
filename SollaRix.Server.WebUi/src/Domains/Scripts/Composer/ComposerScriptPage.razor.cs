/*
 * Shows one script's composer content (its steps and safety limits) for editing and saves it back
 * to the server. OnParametersSetAsync loads the script into _script and builds a
 * CreateOrUpdateScriptCommand in _command; an autosaved copy can replace that command's content,
 * and an ExperimentId starts a subscription that fills _experiment. Child components report edits
 * through callbacks that change _command.Content in place and mark the page dirty, which starts
 * autosave; a successful save clears the dirty flag and deletes the autosaved copy. Rendering is
 * manual: ShouldRender lets a render through only after Rerender has set its flag, so each state
 * change has to end with Rerender. Leaving the page, duplicating or exporting first offers to save
 * while the page is dirty.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Domains.ExperimentContexts;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.SafetyLimits;
using SollaRix.Server.WebUi.Domains.Scripts.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.NotFound;
using SollaRix.Server.WebUi.Shared.Scripts;
using SollaRix.Server.WebUi.Shared.Services;
using SollaRix.Server.WebUi.Shared.StateStorages;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using SollaRix.Server.WebUi.Shared.Controls.Menus;
using SollaRix.Server.WebUi.Shared.Controls.Splitters;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer;

/// <summary>
/// The same component serves both routes; on the first route ExperimentId stays null, and
/// BuildNavigationPath produces URLs in exactly these two shapes.
/// </summary>
[Route("/script/composer/{ScriptId:guid}")]
[Route("/script/composer/{ScriptId:guid}/experiment/{ExperimentId:guid}")]
public class ComposerScriptPage : ComponentBase, IDisposable, INavigationEventListener
{
	[Parameter][EditorRequired] public required Guid ScriptId { get; set; }
	[Parameter] public Guid? ExperimentId { get; set; }

	[Inject] private IElNavigationService ElNavigationService { get; set; } = null!;
	[Inject] private IMappedServerConnection MappedServerConnection { get; set; } = null!;
	[Inject] private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;
	[Inject] private IServerConnection ServerConnection { get; set; } = null!;
	[Inject] private IErrorService ErrorService { get; set; } = null!;

	[Inject] private ScriptLocalStorageService ScriptLocalStorageService { get; set; } = null!;

	/// <summary>
	/// This field and the dialog fields below are set by component reference capture in
	/// BuildRenderTree, so they are usable only once the page has rendered.
	/// </summary>
	private AutosaveRecovery<string> _autosave = null!;

	private AskForSaveDialog<ScriptDto> _askForSaveDialog = null!;
	private CreateOrUpdateScriptDialog _createOrUpdateDialog = null!;
	private DuplicateScriptDialog _duplicateDialog = null!;
	private ExportScriptDialog _exportDialog = null!;
	private ElDeleteDialog<ScriptDto> _deleteDialog = null!;

	private ScriptDto? _script;
	private ExperimentDto? _experiment;

	/// <summary>
	/// Enables the Save button and decides whether AskForSaveAsync shows its dialog at all.
	/// </summary>
	private bool _isDirty;

	private IDisposable? _subscription;

	/// <summary>
	/// The object that OnSaveAsync sends; the step list, step card and safety limits callbacks
	/// replace parts of its Content.
	/// </summary>
	private CreateOrUpdateScriptCommand? _command;

	private ComposerStep[] _selectedSteps = Array.Empty<ComposerStep>();

	private ReasonDto? _reason;

	/// <summary>
	/// One instance shared with the step list, the step card (as a cascading value) and the render
	/// counters; it carries the read-only flag and the validation messages from the last save.
	/// </summary>
	private readonly ComposerState _composerState = new();

	/// <summary>
	/// With an experiment id the second route is built; without one, only the script id is used,
	/// for example "/script/composer/{scriptId}".
	/// </summary>
	public static string BuildNavigationPath(Guid? scriptId, Guid? experimentId = null) => experimentId == null ? $"/script/composer/{scriptId}" : $"/script/composer/{scriptId}/experiment/{experimentId}";

	private bool IsExperimentContext => _experiment != null;
	private bool IsBuiltin => _script?.IsBuiltin ?? false;
	private bool IsReadOnly => IsBuiltin;

	private PageLoadState _pageLoadState = PageLoadState.IsLoading;

	private bool _shouldRender;

	/// <summary>
	/// The only way a render gets through ShouldRender, so every handler that changes visible state
	/// calls this.
	/// </summary>
	private void Rerender()
	{
		_shouldRender = true;
		StateHasChanged();
	}

	/// <summary>
	/// Consumes the flag set by Rerender, so each Rerender allows a single render; renders the
	/// framework requests after events are skipped unless the flag is set.
	/// </summary>
	protected override bool ShouldRender()
	{
		if (_shouldRender)
		{
			_shouldRender = false;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Sequence numbers are fixed per call site and shared across the nested fragment builders
	/// below, so Blazor's diffing depends on keeping them unique and unchanged. The dialogs and the
	/// autosave component are rendered after PageLoadStateControl regardless of load state, so
	/// their references are captured even when the script is not found.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElPageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, _script?.Name)));
		builder.CloseComponent();

		builder.OpenComponent<RenderCounter>(4);
		builder.AddComponentParameter(5, "Key", "composerscriptppage");
		builder.AddComponentParameter(6, "Data1", _composerState);
		builder.CloseComponent();

		builder.OpenComponent<MicrosoftLikeToolbar>(8);
		builder.AddComponentParameter(9, "ShowBackButton", true);
		builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildToolbar);
		builder.CloseComponent();

		builder.OpenComponent<RenderCounter>(61);
		builder.AddComponentParameter(62, "Key", "composer-before-starte-control");
		builder.AddComponentParameter(63, "Data1", _composerState);
		builder.AddComponentParameter(64, "Data2", _pageLoadState);
		builder.AddComponentParameter(65, "Data3", _script);
		builder.CloseComponent();

		builder.OpenComponent<PageLoadStateControl>(67);
		builder.AddComponentParameter(68, "State", _pageLoadState);
		builder.AddComponentParameter(69, "Entity", _script);
		builder.AddComponentParameter(70, "NotFoundTitle", "Test Script not found");
		builder.AddAttribute(71, "ChildContent", (RenderFragment)BuildPageContent);
		builder.CloseComponent();

		builder.OpenComponent<AutosaveRecovery<string>>(160);
		builder.AddComponentParameter(161, "StorageKeyPrefix", ScriptLocalStorageService.StoragePrefix);
		// The stored copy is keyed by the service prefix plus ScriptId, so each script has its own
		// recoverable autosave.
		builder.AddComponentParameter(162, "StorageKey", new object[] { ScriptId });
		builder.AddComponentParameter(163, "AutosaveInterval", 3000);
		builder.AddComponentParameter(164, "Text", (Func<string, string>)(_ => "Autosaved script was found. Do you want to recover it?"));
		builder.AddComponentParameter(165, "Title", (Func<string, string>)(_ => "Recover unsaved Test Script"));
		builder.AddComponentParameter(166, "GetValueAsync", (Func<Task<string?>>)GetScriptValueAsync);
		builder.AddComponentReferenceCapture(167, value => _autosave = (AutosaveRecovery<string>)value);
		builder.CloseComponent();

		builder.OpenComponent<AskForSaveDialog<ScriptDto>>(169);
		builder.AddComponentParameter(170, "Title", (Func<ScriptDto, string>)(_ => "Unsaved Test Script"));
		builder.AddComponentParameter(171, "Text", (Func<ScriptDto, string>)(dto => $"Do you want to save \"{dto.Name}\" before closing?"));
		// The Yes button runs the same save as the toolbar; the ScriptDto argument is ignored by
		// OnSaveAsync.
		builder.AddComponentParameter(172, "OnYesClick", EventCallback.Factory.Create<ScriptDto>(this, OnSaveAsync));
		builder.AddComponentReferenceCapture(173, value => _askForSaveDialog = (AskForSaveDialog<ScriptDto>)value);
		builder.CloseComponent();

		builder.OpenComponent<CreateOrUpdateScriptDialog>(175);
		builder.AddComponentReferenceCapture(176, value => _createOrUpdateDialog = (CreateOrUpdateScriptDialog)value);
		builder.CloseComponent();

		builder.OpenComponent<DuplicateScriptDialog>(178);
		builder.AddComponentReferenceCapture(179, value => _duplicateDialog = (DuplicateScriptDialog)value);
		builder.CloseComponent();

		builder.OpenComponent<ExportScriptDialog>(181);
		builder.AddComponentReferenceCapture(182, value => _exportDialog = (ExportScriptDialog)value);
		builder.CloseComponent();

		builder.OpenComponent<ElDeleteDialog<ScriptDto>>(184);
		// Holds a null element until the script has loaded.
		builder.AddComponentParameter(185, "ItemsToDelete", new[] { _script });
		builder.AddComponentParameter(186, "ItemNameSelector", (Func<ScriptDto, string>)(dto => dto.Name));
		builder.AddComponentParameter(187, "ItemTypeName", "Test Script");
		builder.AddComponentReferenceCapture(188, value => _deleteDialog = (ElDeleteDialog<ScriptDto>)value);
		builder.CloseComponent();
	}

	private void BuildToolbar(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElLinkButton>(11);
		// The back link switches to the experiment group once the experiment subscription has
		// delivered an experiment.
		builder.AddComponentParameter(12, "Text", IsExperimentContext ? "Experiment" : "Scripts");
		builder.AddComponentParameter(13, "Hotkey", "arrowup");
		builder.AddComponentParameter(14, "HotkeyModifier", "ctrl");
		builder.AddComponentParameter(15, "Icon", IsExperimentContext ? FontAwesomeIcon.Flask : FontAwesomeIcon.List);
		builder.AddComponentParameter(16, "NavigationPath", IsExperimentContext
			? ElNavigationTargets.GetExperimentPageGroupNavigationPath(_script?.Target as ExperimentScriptTarget)
			: ElNavigationTargets.GetScriptListNavigationPath());
		builder.CloseComponent();

		builder.OpenComponent<ElSeparator>(18);
		builder.CloseComponent();

		builder.OpenComponent<MenuGroupLabel>(20);
		builder.AddComponentParameter(21, "Label", "Composer");
		builder.AddAttribute(22, "ChildContent", (RenderFragment)BuildComposerMenu);
		builder.CloseComponent();
	}

	private void BuildComposerMenu(RenderTreeBuilder builder)
	{
		// The wrapper carries the ctrl+s hotkey data attributes next to the button's own Hotkey
		// parameter.
		builder.OpenElement(23, "div");
		builder.AddAttribute(24, "data-modifier", "ctrl");
		builder.AddAttribute(25, "data-hotkey", "s");
		builder.OpenComponent<ElButton>(26);
		builder.AddComponentParameter(27, "Text", "Save");
		builder.AddComponentParameter(28, "Hotkey", "s");
		builder.AddComponentParameter(29, "Icon", FontAwesomeIcon.FloppyDisk);
		builder.AddComponentParameter(30, "Enabled", _isDirty);
		builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSaveAsync));
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenComponent<ElButton>(33);
		builder.AddComponentParameter(34, "Text", "Edit");
		builder.AddComponentParameter(35, "Hotkey", "e");
		builder.AddComponentParameter(36, "Icon", FontAwesomeIcon.PenToSquare);
		builder.AddComponentParameter(37, "Enabled", _script != null);
		// The null-forgiving _script! is reached only through enabled buttons, and Edit, Duplicate
		// and Export are disabled while _script is null.
		builder.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnEditAsync(_script!).ConfigureAwait(false)));
		builder.CloseComponent();

		builder.OpenComponent<ElButton>(40);
		builder.AddComponentParameter(41, "Text", "Duplicate");
		builder.AddComponentParameter(42, "Hotkey", "d");
		builder.AddComponentParameter(43, "Enabled", _script != null);
		builder.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDuplicateAsync(_script!)));
		builder.AddComponentParameter(45, "Icon", FontAwesomeIcon.Copy);
		builder.CloseComponent();

		builder.OpenComponent<ElButton>(47);
		builder.AddComponentParameter(48, "Text", "Export");
		builder.AddComponentParameter(49, "Hotkey", "x");
		builder.AddComponentParameter(50, "Enabled", _script != null);
		builder.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnExportAsync(_script!)));
		builder.AddComponentParameter(52, "Icon", FontAwesomeIcon.FileExport);
		builder.CloseComponent();

		builder.OpenComponent<ElButton>(54);
		builder.AddComponentParameter(55, "Text", "Delete");
		builder.AddComponentParameter(56, "Hotkey", "k");
		builder.AddComponentParameter(57, "Icon", FontAwesomeIcon.TrashCan);
		// In experiment context or for built-in scripts, Delete is enabled only when
		// ExperimentScriptInfo reports HasExecutions false; a null info makes the comparison
		// false, so a built-in script without it cannot be deleted. Otherwise any loaded script
		// can be deleted.
		builder.AddComponentParameter(58, "Enabled", IsExperimentContext || IsBuiltin
			? _script?.ExperimentScriptInfo?.HasExecutions == false
			: _script != null);
		builder.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnDeleteAsync(_script!).ConfigureAwait(false)));
		builder.CloseComponent();
	}

	private void BuildPageContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<RenderCounter>(72);
		builder.AddComponentParameter(73, "Key", "composer-inside-state-control");
		builder.AddComponentParameter(74, "Data1", _composerState);
		builder.AddComponentParameter(75, "Data2", _pageLoadState);
		builder.AddComponentParameter(76, "Data3", _script);
		builder.CloseComponent();

		builder.OpenComponent<ExperimentContextWrapper>(78);
		builder.AddComponentParameter(79, "Experiment", _experiment);
		builder.AddComponentParameter(80, "CurrentPageType", ExperimentContextPage.Script);
		builder.AddComponentParameter(81, "SelectedGroupId", (_script?.Target as ExperimentScriptTarget)?.ExperimentCellGroupId);
		// True also while _script is null, because the type test fails on null.
		builder.AddComponentParameter(82, "DisableExperiment", !(_script?.Target is ExperimentScriptTarget));
		builder.AddComponentParameter(83, "SelectedScriptId", _script?.Id);
		builder.AddComponentParameter(84, "CssClassScrollContent", "d-flex flex-column gap-2 overflow-hidden p-2 bg-white border rounded");
		builder.AddAttribute(85, "ChildContent", (RenderFragment)BuildExperimentContent);
		builder.CloseComponent();
	}

	private void BuildExperimentContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<RenderCounter>(86);
		builder.AddComponentParameter(87, "Key", "composer-inside-experiment-context");
		builder.AddComponentParameter(88, "Data1", _composerState);
		builder.AddComponentParameter(89, "Data2", _pageLoadState);
		builder.AddComponentParameter(90, "Data3", _script);
		builder.CloseComponent();

		builder.OpenElement(92, "div");
		builder.AddAttribute(93, "class", "d-flex gap-2");
		builder.OpenComponent<HxIcon>(94);
		builder.AddComponentParameter(95, "Icon", (IconBase)FontAwesomeIcon.Scroll);
		builder.CloseComponent();
		builder.OpenElement(97, "div");
		builder.AddAttribute(98, "class", "text-bold");
		builder.AddContent(99, _script?.Name);
		builder.CloseElement();
		builder.CloseElement();

		if (IsBuiltin)
		{
			builder.OpenComponent<ElInfo>(100);
			builder.AddAttribute(101, "ChildContent", (RenderFragment)(info => info.AddMarkupContent(102, "Built-in test scripts cannot be modified. Duplicate or add to an experiment to modify.")));
			builder.CloseComponent();
		}

		// The live-update banner appears only when the experiment info carries live update data;
		// its test cell tags are joined with commas.
		ScriptLiveUpdateInformationDto? liveUpdate = _script?.ExperimentScriptInfo?.LiveUpdate;
		if (liveUpdate != null)
		{
			builder.OpenElement(103, "div");
			builder.AddAttribute(104, "class", "d-flex column-gap-2");
			builder.AddMarkupContent(105, "<div class=\"lua-script-page__live-icon\">LIVE</div>");
			builder.OpenElement(106, "div");
			builder.AddAttribute(107, "class", "d-flex column-gap-1");
			builder.AddMarkupContent(108, "Live Update - Experiment:");
			builder.OpenElement(109, "span");
			builder.AddAttribute(110, "class", "text-semibold");
			builder.AddContent(111, liveUpdate.ExperimentInitialName);
			builder.AddContent(112, ",");
			builder.CloseElement();
			builder.AddMarkupContent(113, "Group ");
			builder.OpenElement(114, "span");
			builder.AddAttribute(115, "class", "text-semibold");
			builder.AddContent(116, liveUpdate.ExperimentCellGroupInitialName);
			builder.AddContent(117, ",");
			builder.CloseElement();
			builder.AddMarkupContent(118, "Test Cells:");
			builder.OpenElement(119, "span");
			builder.AddAttribute(120, "class", "el-color-danger text-semibold");
			builder.AddContent(121, liveUpdate.TestCells.Select(cell => cell.TestCellTag).JoinByComma());
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		// The editor splitter appears only for composer content; with a null _command or another
		// content type nothing is rendered below the banners.
		if (_command?.Content is ComposerScriptContent content)
		{
			builder.OpenComponent<ElSplitter>(122);
			builder.AddComponentParameter(123, "Id", "script/composer/general");
			builder.AddComponentParameter(124, "InitialPosition", 300d);
			builder.AddComponentParameter(125, "CollapseThreshold", 200d);
			builder.AddComponentParameter(126, "CssClassFirstPanel", "p-2 bg-white");
			builder.AddComponentParameter(127, "CssClassSecondPanel", "p-2 bg-white d-flex flex-grow-1");
			// Both panels capture the same content instance, so changes made through either panel
			// land on _command.Content.
			builder.AddAttribute(128, "FirstPanel", (RenderFragment)(panel => BuildStepListPanel(panel, content)));
			builder.AddAttribute(139, "SecondPanel", (RenderFragment)(panel => BuildStepDetailPanel(panel, content)));
			builder.CloseComponent();
		}
	}

	private void BuildStepListPanel(RenderTreeBuilder builder, ComposerScriptContent content)
	{
		builder.OpenComponent<RenderCounter>(129);
		builder.AddComponentParameter(130, "Key", "composer-first-panel");
		builder.AddComponentParameter(131, "Data1", _composerState);
		builder.CloseComponent();

		builder.OpenComponent<ComposerStepList>(133);
		builder.AddComponentParameter(134, "State", _composerState);
		builder.AddComponentParameter(135, "Steps", content.Steps);
		// Changes from the step list clear the validation messages, while changes from the step
		// card keep them (StepsChangedAsync false).
		builder.AddComponentParameter(136, "StepsChanged", EventCallback.Factory.Create<ComposerStep[]>(this, async steps =>
		{
			content.Steps = steps;
			await StepsChangedAsync(true);
		}));
		// Selection lives only on the page: the list reports it and the step card receives it, so
		// both show the same selection.
		builder.AddComponentParameter(137, "SelectedSteps", _selectedSteps);
		builder.AddComponentParameter(138, "SelectedStepsChanged", EventCallback.Factory.Create<ComposerStep[]>(this, steps =>
		{
			_selectedSteps = steps;
			Rerender();
		}));
		builder.CloseComponent();
	}

	private void BuildStepDetailPanel(RenderTreeBuilder builder, ComposerScriptContent content)
	{
		builder.OpenComponent<RenderCounter>(140);
		builder.AddComponentParameter(141, "Key", "composer-second-panel");
		builder.AddComponentParameter(142, "Data1", _composerState);
		builder.CloseComponent();

		// Passes the shared ComposerState to the step card, the safety limits card and their
		// descendants without explicit parameters.
		builder.OpenComponent<CascadingValue<ComposerState>>(144);
		builder.AddComponentParameter(145, "Value", _composerState);
		builder.AddAttribute(146, "ChildContent", (RenderFragment)(cascade =>
		{
			cascade.OpenElement(147, "div");
			cascade.AddAttribute(148, "class", "d-flex flex-column");

			cascade.OpenComponent<ComposerStepCard>(149);
			cascade.AddComponentParameter(150, "SelectedSteps", _selectedSteps);
			cascade.AddComponentParameter(151, "Steps", content.Steps);
			cascade.AddComponentParameter(152, "StepsChanged", EventCallback.Factory.Create<ComposerStep[]>(this, async steps =>
			{
				content.Steps = steps;
				await StepsChangedAsync(false);
			}));
			cascade.CloseComponent();

			cascade.OpenElement(154, "div");
			cascade.AddAttribute(155, "class", "mt-4 pb-2");
			cascade.OpenComponent<SafetyLimitsCard>(156);
			cascade.AddComponentParameter(157, "SafetyLimits", content.SafetyLimits);
			// Safety limit edits mark the page dirty and start autosave but leave the validation
			// messages in place.
			cascade.AddComponentParameter(158, "SafetyLimitsChanged", EventCallback.Factory.Create<ComposerSafetyLimits>(this, async limits =>
			{
				content.SafetyLimits = limits;
				await SetDirtyAsync(true);
				Rerender();
			}));
			cascade.CloseComponent();
			cascade.CloseElement();

			cascade.CloseElement();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Runs on every parameter set, including a route change on the same instance, and each time
	/// reloads the script and rebuilds _command from the server copy.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		ElNavigationService.AddListener(this);

		// When the script is missing, PageLoadState is NotFound and the page renders that state
		// without touching the experiment subscription.
		_command = await LoadScriptAsync(ScriptId).ConfigureAwait(false);
		if (_command == null)
		{
			Rerender();
			return;
		}
		// Set now from the script alone and set again in the experiment callback, as IsReadOnly is
		// read from current page state each time.
		_composerState.IsReadonly = IsReadOnly;

		// An accepted recovery replaces the loaded content and marks the page dirty, so the
		// selection below uses the recovered steps.
		await CheckForRecoverAsync(_command).ConfigureAwait(false);

		// All steps start selected; for non-composer content the selection is empty.
		_selectedSteps = (_command.Content as ComposerScriptContent)?.Steps ?? Array.Empty<ComposerStep>();

		// experiment dependency requires ExperimentId
		if (ExperimentId != null)
		{
			// The previous subscription is disposed first, so only one experiment stream updates
			// this page.
			_subscription?.Dispose();
			_subscription = MappedServerConnection
				.Subscribe(new GetExperimentQuery { ExperimentId = ExperimentId.Value })
				.FirstOrThrottle(TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(2000), null)
				.SubscribeResult(e =>
				{
					// Each delivered experiment switches the toolbar and wrapper into experiment
					// context through IsExperimentContext.
					_experiment = e.Item;
					_composerState.IsReadonly = IsReadOnly;
					Rerender();
				}, "experiment subscription in composer editor");
		}
		else
		{
			// The same page instance may move on to the plain script route; the experiment it
			// showed before is dropped with its subscription.
			_subscription?.Dispose();
			_subscription = null;
			_experiment = null;
		}

		Rerender();
	}

	/// <summary>
	/// Called by the navigation service before leaving. A null result (nothing loaded or not dirty)
	/// lets navigation proceed; Cancelled blocks it; an explicit No deletes the autosaved copy so
	/// it is not offered for recovery later.
	/// </summary>
	public async Task OnNavigationChangingAsync(ElNavigationContext context)
	{
		AskForSaveDialogResult<ScriptDto>? result = await AskForSaveAsync().ConfigureAwait(false);
		if (result?.Cancelled == true)
		{
			context.CancelNavigation = true;
			return;
		}

		if (result?.Save == false)
		{
			await _autosave.StopAndDeleteAsync().ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Validation messages from the result reach the step components through ComposerState. Only an
	/// error-free result clears the dirty flag and deletes the autosaved copy; after a failure the
	/// page stays dirty and autosave keeps running.
	/// </summary>
	private async Task OnSaveAsync()
	{
		var result = await ServerConnection.ExecuteAsync(_command!).ConfigureAwait(false);
		_reason = result.GetReasonForCompatibility();
		_composerState.SetValidation(_reason?.Messages);
		if (result.HasErrorForCompatibility() == false)
		{
			await SetDirtyAsync(false).ConfigureAwait(false);
			ErrorService.LogSuccess("Composer saved");
		}

		Rerender();
	}

	/// <summary>
	/// Only the name is taken back from the dialog; a null result (dialog dismissed) keeps the
	/// current name. Experiment scripts pass their experiment and group so the dialog can show
	/// them.
	/// </summary>
	private async Task OnEditAsync(ScriptDto dto)
	{
		CreateOrUpdateScriptDialog.CreateOrUpdateExperimentScriptInput? input = null;
		if (dto.Target is ExperimentScriptTarget target)
		{
			input = new CreateOrUpdateScriptDialog.CreateOrUpdateExperimentScriptInput(target.ExperimentId, target.ExperimentInitialName, target.ExperimentCellGroupId, target.ExperimentCellGroupInitialName);
		}

		var result = await _createOrUpdateDialog.ShowAsync(dto.Id, input).ConfigureAwait(false);

		_script = _script! with { Name = result?.Name ?? _script.Name };

		Rerender();
	}

	/// <summary>
	/// The save prompt here has no No button. The duplicate opens only when the dialog returns one,
	/// and if the user had declined saving, the autosaved copy is deleted before leaving.
	/// </summary>
	private async Task OnDuplicateAsync(ScriptDto dto)
	{
		AskForSaveDialogResult<ScriptDto>? result = await AskForSaveAsync(false).ConfigureAwait(false);
		if (result?.Cancelled == true)
		{
			return;
		}

		ScriptListItemDto? duplicate = await _duplicateDialog.ShowAsync(dto.Id).ConfigureAwait(false);
		if (duplicate != null)
		{
			if (result?.Save == false)
			{
				await _autosave.StopAndDeleteAsync().ConfigureAwait(false);
			}
			await OnOpenScriptAsync(duplicate).ConfigureAwait(false);
			ErrorService.LogSuccess($"Opened duplicate \"{duplicate.Name}\"");
		}
	}

	/// <summary>
	/// Unsaved changes are offered for saving before export; cancelling the prompt skips the
	/// export.
	/// </summary>
	private async Task OnExportAsync(ScriptDto dto)
	{
		AskForSaveDialogResult<ScriptDto>? result = await AskForSaveAsync(false).ConfigureAwait(false);
		if (result?.Cancelled == true)
		{
			return;
		}

		await _exportDialog.ShowAsync(dto).ConfigureAwait(false);
	}

	/// <summary>
	/// A refused confirmation or a failed server delete ends here without navigating. After a
	/// successful delete the autosaved copy is removed and the page returns to the experiment group
	/// or the script list, depending on context.
	/// </summary>
	private async Task OnDeleteAsync(ScriptDto dto)
	{
		// ask confirmation for deletion
		var result = await _deleteDialog.ShowAsync().ConfigureAwait(false);
		if (result.Successful == false)
		{
			return;
		}

		// executing delete
		bool success = await ErrorHandledServerConnection.ExecuteAsync(new DeleteScriptCommand { ScriptIds = new[] { dto.Id } }, "delete composer").ConfigureAwait(false);
		if (success == false)
		{
			return;
		}

		await ScriptLocalStorageService.DeleteFromLocalStorageAsync(new[] { dto.Id }).ConfigureAwait(false);
		if (IsExperimentContext)
		{
			ExperimentScriptTarget? target = dto.Target as ExperimentScriptTarget;
			await ElNavigationService.NavigateToExperimentGroupAsync(target).ConfigureAwait(false);
		}
		else
		{
			await ElNavigationService.NavigateToScriptListAsync();
		}
	}

	private async Task OnOpenScriptAsync(ScriptListItemDto dto)
	{
		await ElNavigationService.NavigateToEditorAsync(dto).ConfigureAwait(false);
	}

	/// <summary>
	/// The load state ends as Loaded, or NotFound when the query returns no script. The command
	/// copies each field needed for saving from the DTO; the load-state changes here are not
	/// rendered until a later Rerender.
	/// </summary>
	private async Task<CreateOrUpdateScriptCommand?> LoadScriptAsync(Guid scriptId)
	{
		// load from database
		_pageLoadState = PageLoadState.IsLoading;
		var result = await ErrorHandledServerConnection
			.QueryAsync(new GetScriptQuery { ScriptId = scriptId })
			.ConfigureAwait(false);
		_pageLoadState = PageLoadState.Loaded;

		_script = result.Value;
		if (_script == null)
		{
			_pageLoadState = PageLoadState.NotFound;
			return null;
		}

		return new CreateOrUpdateScriptCommand
		{
			Name = _script.Name,
			Description = _script.Description,
			ScriptTarget = _script.Target,
			ScriptId = _script.Id,
			Content = _script.Content,
		};
	}

	/// <summary>
	/// The autosave component returns the stored text or null; stored text is read as composer
	/// content and replaces the command's content, and marking dirty restarts autosave for the
	/// recovered edits.
	/// </summary>
	private async Task CheckForRecoverAsync(CreateOrUpdateScriptCommand command)
	{
		var content = await _autosave.CheckRecoverAsync();
		if (content == null)
		{
			return;
		}

		command.Content = content.DeserializeWithApplicationOptions<ComposerScriptContent>();
		await SetDirtyAsync(true).ConfigureAwait(false);
	}

	/// <summary>
	/// Supplies the autosave component with the current content as serialized text, or null when no
	/// command exists.
	/// </summary>
	private Task<string?> GetScriptValueAsync()
	{
		string? result = _command?.Content.SerializeWithApplicationOptions();
		return Task.FromResult(result);
	}


	private async Task StepsChangedAsync(bool clearValidation)
	{
		if (clearValidation == true)
		{
			_composerState.ClearValidation();
		}

		await SetDirtyAsync(true);
		Rerender();
	}

	/// <summary>
	/// Dirty starts periodic autosave; clean stops it and deletes the stored copy, so a saved
	/// script is not offered for recovery.
	/// </summary>
	private async Task SetDirtyAsync(bool dirty)
	{
		_isDirty = dirty;
		if (dirty == true)
		{
			_autosave.Start();
		}
		else
		{
			await _autosave.StopAndDeleteAsync().ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Returns null without showing anything when no script is loaded or nothing has changed;
	/// callers treat null as "continue".
	/// </summary>
	private Task<AskForSaveDialogResult<ScriptDto>?> AskForSaveAsync(bool showNoButton = true)
	{
		if (_script == null || _isDirty == false)
		{
			return Task.FromResult((AskForSaveDialogResult<ScriptDto>?)null);
		}

		return _askForSaveDialog.ShowAsync(_script, showNoButton);
	}

	/// <summary>
	/// Unregisters from navigation and ends the experiment subscription so its callback stops
	/// touching this page.
	/// </summary>
	public void Dispose()
	{
		ElNavigationService.RemoveListener(this);
		_subscription?.Dispose();
		_subscription = null;
		_experiment = null;
	}
}
