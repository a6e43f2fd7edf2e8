/*
 * Shows one Lua test script in a Monaco code editor and lets the user save its code, edit its name
 * and description, duplicate, export or delete it, either alone or inside an experiment. Each
 * parameter change runs LoadScriptAsync, which fetches the script, copies it into an editable
 * CreateOrUpdateScriptCommand, pushes its code into the editor and clears the dirty flag. With an
 * ExperimentId in the route the page also subscribes to that experiment and re-renders on each
 * update. Editor changes set the dirty flag, which enables Save and starts autosaving; Save reads
 * the editor back into the command and sends it. Leaving, duplicating or exporting first offers to
 * save unsaved changes. After the first render a stored autosave can be recovered, once the
 * pending load has finished.
 */
using BlazorMonaco;
using BlazorMonaco.Editor;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.ExperimentContexts;
using SollaRix.Server.WebUi.Domains.Scripts.Debuggers;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Splitters;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Navigations;
using SollaRix.Server.WebUi.Shared.NotFound;
using SollaRix.Server.WebUi.Shared.Scripts;
using SollaRix.Server.WebUi.Shared.Services;
using SollaRix.Server.WebUi.Shared.StateStorages;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using SollaRix.Server.WebUi.Shared.Validations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Threading.Tasks;
using headerDomains = SollaRix.Server.Domain.Common.Contract.Scripts;
using headerLuaDomains = SollaRix.Server.Domain.Common.Contract.LuaContents.Models;

namespace SollaRix.Server.WebUi.Domains.Scripts.Lua;

/// <summary>
/// Two routes reach this page; on the plain one ExperimentId stays null, and OnParametersSetAsync
/// then drops any experiment subscription instead of creating one.
/// </summary>
[Route("/script/lua/{ScriptId:guid}")]
[Route("/script/lua/{ScriptId:guid}/experiment/{ExperimentId:guid}")]
public class LuaScriptPage : ComponentBase, IDisposable, INavigationEventListener
{
	[Inject]
	private NavigationManager NavigationManager { get; set; } = null!;
	/// <summary>
	/// Bound from the "testCellId" query value; the debugger sidebar changes it through
	/// OnPreferredTestCellIdChanged, which also rewrites the URL.
	/// </summary>
	[SupplyParameterFromQuery(Name = "testCellId")]
	[Parameter]
	public Guid? PreferredTestCellId { get; set; }
	/// <summary>
	/// Route value; every parameter set reloads the script with this id.
	/// </summary>
	[Parameter, EditorRequired]
	public required Guid ScriptId { get; set; }
	[Parameter]
	public Guid? ExperimentId { get; set; }

	[Inject]
	private ScriptLocalStorageService ScriptLocalStorageService { get; set; } = null!;
	/// <summary>
	/// Both this and ElNavigationService receive IElNavigationService: this one registers and
	/// removes the page as a navigation listener, the other performs the navigations after delete
	/// and duplicate.
	/// </summary>
	[Inject]
	private IElNavigationService NavigationService { get; set; } = null!;
	[Inject]
	private IElNavigationService ElNavigationService { get; set; } = null!;
	[Inject]
	private IErrorService ErrorService { get; set; } = null!;
	/// <summary>
	/// The mapped connection feeds the experiment subscription, the plain ServerConnection sends
	/// the save command so its reasons can be shown as validation, and the error-handled one runs
	/// the load query and the delete command.
	/// </summary>
	[Inject]
	private IMappedServerConnection MappedServerConnection { get; set; } = null!;
	[Inject]
	private IServerConnection ServerConnection { get; set; } = null!;
	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

	/// <summary>
	/// Without an experiment the test cell is dropped: (s, null, c) gives "/script/lua/s". With an
	/// experiment and a null cell the query ends as "?testCellId=" with an empty value, because a
	/// null Guid? interpolates as an empty string.
	/// </summary>
	public static string BuildNavigationPath(Guid? scriptId, Guid? experimentId = null, Guid? testCellId = null) => experimentId != null
		? $"/script/lua/{scriptId}/experiment/{experimentId}?testCellId={testCellId}"
		: $"/script/lua/{scriptId}";

	/// <summary>
	/// True only once the subscription has delivered an experiment, not merely because the route
	/// carries an ExperimentId.
	/// </summary>
	private bool IsExperimentContext => _experiment != null;
	/// <summary>
	/// False while no script is loaded, so the editor is not read-only then.
	/// </summary>
	private bool IsBuiltin => _script?.IsBuiltin ?? false;
	private bool IsReadOnly => IsBuiltin;

	/// <summary>
	/// Created once per page instance and passed as the editor's Id.
	/// </summary>
	private readonly string _editorId = App.GenerateComponentId();

	private headerDomains.Dtos.ScriptDto? _script;
	private Domain.Experiments.Contract.Dtos.ExperimentDto? _experiment;
	/// <summary>
	/// Editable copy of the loaded script; the script area below the header is rendered only while
	/// it is set.
	/// </summary>
	private CreateOrUpdateScriptCommand? _command;
	private StandaloneCodeEditor _editor = null!;
	private EditForm _editForm = null!;
	/// <summary>
	/// Drives the Save button's Enabled state and whether AskForSaveAsync shows a dialog at all.
	/// </summary>
	private bool _isDirty;
	private CustomValidation _customValidation = new();
	/// <summary>
	/// The first content change after each parameter set is not counted as a user edit;
	/// OnParametersSetAsync sets this back to true.
	/// </summary>
	private bool _firstEditorChange = true;
	private SollaRix.Server.Utils.Common.Reasons.Dtos.ReasonDto? _reason;
	private IDisposable? _subscription;
	/// <summary>
	/// Starts as an already finished task so OnAfterRenderAsync can await it even before any load
	/// has begun; each load replaces it.
	/// </summary>
	private Task<bool> _loading = Task.FromResult(false);

	/// <summary>
	/// These dialog references are filled by reference captures in BuildRenderTree, so they are
	/// null until the first render.
	/// </summary>
	private ElDeleteDialog<headerDomains.Dtos.ScriptDto> _deleteDialog = null!;
	private CreateOrUpdateScriptDialog _createOrUpdateDialog = null!;
	private DuplicateScriptDialog _duplicateDialog = null!;
	private Domains.Scripts.Dialogs.ExportScriptDialog _exportDialog = null!;
	private AskForSaveDialog<headerDomains.Dtos.ScriptDto> _askForSaveDialog = null!;
	private AutosaveRecovery<headerDomains.IScriptContent> _autosave = null!;

	/// <summary>
	/// Passed to PageLoadStateControl, which receives the loading, not-found and loaded states set
	/// by LoadScriptAsync.
	/// </summary>
	private PageLoadState _pageLoadState;

	/// <summary>
	/// The dialogs are rendered unconditionally, outside the load-state control, so their
	/// references exist after the first render whether or not the script was found.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElPageTitle>(0);
		builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, _script?.Name)));
		builder.CloseComponent();

		builder.OpenComponent<MicrosoftLikeToolbar>(3);
		builder.AddComponentParameter(4, "ShowBackButton", true);
		builder.AddComponentParameter(5, "ChildContent", (RenderFragment)BuildToolbar);
		builder.CloseComponent();

		builder.OpenComponent<PageLoadStateControl>(6);
		builder.AddComponentParameter(7, "State", _pageLoadState);
		builder.AddComponentParameter(8, "Entity", _script);
		builder.AddComponentParameter(9, "NotFoundTitle", "Test Script not found");
		builder.AddComponentParameter(10, "ChildContent", (RenderFragment)BuildContent);
		builder.CloseComponent();

		builder.OpenComponent<CreateOrUpdateScriptDialog>(11);
		builder.AddComponentReferenceCapture(12, value => _createOrUpdateDialog = (CreateOrUpdateScriptDialog)value);
		builder.CloseComponent();

		builder.OpenComponent<DuplicateScriptDialog>(13);
		builder.AddComponentReferenceCapture(14, value => _duplicateDialog = (DuplicateScriptDialog)value);
		builder.CloseComponent();

		builder.OpenComponent<Domains.Scripts.Dialogs.ExportScriptDialog>(15);
		builder.AddComponentReferenceCapture(16, value => _exportDialog = (Domains.Scripts.Dialogs.ExportScriptDialog)value);
		builder.CloseComponent();

		builder.OpenComponent<AskForSaveDialog<headerDomains.Dtos.ScriptDto>>(17);
		// Both texts take the DTO passed to ShowAsync, which AskForSaveAsync always gives as the
		// current _script.
		builder.AddComponentParameter(18, "Title", new Func<headerDomains.Dtos.ScriptDto, string>(_ => "Unsaved Test Script"));
		builder.AddComponentParameter(19, "Text", new Func<headerDomains.Dtos.ScriptDto, string>(dto => $"Do you want to save \"{dto.Name}\" before closing?"));
		// Choosing Yes runs the page's own save, which reads the editor into the command and sends
		// it.
		builder.AddComponentParameter(20, "OnYesClick", EventCallback.Factory.Create<headerDomains.Dtos.ScriptDto>(this, OnSaveAsync));
		builder.AddComponentReferenceCapture(21, value => _askForSaveDialog = (AskForSaveDialog<headerDomains.Dtos.ScriptDto>)value);
		builder.CloseComponent();

		builder.OpenComponent<AutosaveRecovery<headerDomains.IScriptContent>>(22);
		builder.AddComponentParameter(23, "StorageKeyPrefix", ScriptLocalStorageService.StoragePrefix);
		// Prefix plus ScriptId gives each script its own autosave entry, so a recovery is offered
		// only for the script that was being edited.
		builder.AddComponentParameter(24, "StorageKey", new object[] { ScriptId });
		builder.AddComponentParameter(25, "Text", new Func<headerDomains.IScriptContent, string>(_ => "Autosaved script was found. Do you want to recover it?"));
		builder.AddComponentParameter(26, "Title", new Func<headerDomains.IScriptContent, string>(_ => "Recover unsaved Test Script"));
		// The autosave component pulls the current editor text through this delegate whenever it
		// stores a copy.
		builder.AddComponentParameter(27, "GetValueAsync", new Func<Task<headerDomains.IScriptContent>>(GetEditorValueAsync));
		builder.AddComponentReferenceCapture(28, value => _autosave = (AutosaveRecovery<headerDomains.IScriptContent>)value);
		builder.CloseComponent();

		builder.OpenComponent<ElDeleteDialog<headerDomains.Dtos.ScriptDto>>(29);
		builder.AddComponentParameter(30, "ItemNameSelector", new Func<headerDomains.Dtos.ScriptDto, string>(dto => dto.Name));
		builder.AddComponentParameter(31, "ItemTypeName", "Test Script");
		builder.AddComponentReferenceCapture(32, value => _deleteDialog = (ElDeleteDialog<headerDomains.Dtos.ScriptDto>)value);
		builder.CloseComponent();
	}

	private void BuildToolbar(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElLinkButton>(100);
		builder.AddComponentParameter(101, "Text", IsExperimentContext ? "Experiment" : "Scripts");
		builder.AddComponentParameter(102, "Hotkey", "arrowup");
		builder.AddComponentParameter(103, "HotkeyModifier", "ctrl");
		// The cast gives null when the script targets something other than an experiment; that
		// null is passed on to the navigation helper as is.
		builder.AddComponentParameter(104, "NavigationPath", IsExperimentContext
			? ElNavigationTargets.GetExperimentPageGroupNavigationPath(_script?.Target as headerDomains.ExperimentScriptTarget)
			: ElNavigationTargets.GetScriptListNavigationPath());
		builder.AddComponentParameter(105, "Icon", IsExperimentContext ? FontAwesomeIcon.Flask : FontAwesomeIcon.List);
		builder.CloseComponent();

		builder.OpenComponent<ElSeparator>(106);
		builder.CloseComponent();

		// The wrapper carries the ctrl+s modifier and hotkey as data attributes next to the
		// button's own Hotkey.
		builder.OpenElement(107, "div");
		builder.AddAttribute(108, "data-modifier", "ctrl");
		builder.AddAttribute(109, "data-hotkey", "s");
		builder.OpenComponent<ElButton>(110);
		builder.AddComponentParameter(111, "Text", "Save");
		builder.AddComponentParameter(112, "Icon", FontAwesomeIcon.FloppyDisk);
		builder.AddComponentParameter(113, "Hotkey", "s");
		// Save is enabled only while there are unsaved changes; loading and a successful save
		// clear the flag.
		builder.AddComponentParameter(114, "Enabled", _isDirty);
		builder.AddComponentParameter(115, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSaveAsync));
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenComponent<ElButton>(116);
		builder.AddComponentParameter(117, "Text", "Edit");
		builder.AddComponentParameter(118, "Icon", FontAwesomeIcon.PenToSquare);
		builder.AddComponentParameter(119, "Enabled", _script != null);
		builder.AddComponentParameter(120, "Hotkey", "e");
		// The null-forgiving _script! is reached only through a button whose Enabled requires
		// _script != null.
		builder.AddComponentParameter(121, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditAsync(_script!)));
		builder.CloseComponent();

		builder.OpenComponent<ElButton>(122);
		builder.AddComponentParameter(123, "Text", "Duplicate");
		builder.AddComponentParameter(124, "Enabled", _script != null);
		builder.AddComponentParameter(125, "Hotkey", "d");
		builder.AddComponentParameter(126, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDuplicateAsync(_script!)));
		builder.AddComponentParameter(127, "Icon", FontAwesomeIcon.Copy);
		builder.CloseComponent();

		builder.OpenComponent<ElButton>(128);
		builder.AddComponentParameter(129, "Text", "Export");
		builder.AddComponentParameter(130, "Enabled", _script != null);
		builder.AddComponentParameter(131, "Hotkey", "x");
		builder.AddComponentParameter(132, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnExportAsync(_script!)));
		builder.AddComponentParameter(133, "Icon", FontAwesomeIcon.FileExport);
		builder.CloseComponent();

		builder.OpenComponent<ElSeparator>(134);
		builder.CloseComponent();

		// A loaded standalone script that is not built-in can be deleted. Otherwise only a script
		// whose ExperimentScriptInfo reports HasExecutions == false can be deleted; a null info
		// makes the comparison false. Example: a built-in script without experiment info gives
		// false || false, so Delete is disabled.
		var canDelete = (_script != null && !IsExperimentContext && !IsBuiltin)
			|| _script?.ExperimentScriptInfo?.HasExecutions == false;

		builder.OpenComponent<ElButton>(135);
		builder.AddComponentParameter(136, "Text", "Delete Test Script");
		builder.AddComponentParameter(137, "Hotkey", "k");
		builder.AddComponentParameter(138, "Icon", FontAwesomeIcon.TrashCan);
		builder.AddComponentParameter(139, "Enabled", canDelete);
		builder.AddComponentParameter(140, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteAsync(_script!)));
		builder.CloseComponent();
	}

	private void BuildContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ExperimentContextWrapper>(200);
		builder.AddComponentParameter(201, "Experiment", _experiment);
		builder.AddComponentParameter(202, "CssClassScrollContent", "d-flex");
		builder.AddComponentParameter(203, "CurrentPageType", ExperimentContextPage.Script);
		builder.AddComponentParameter(204, "SelectedGroupId", (_script?.Target as headerDomains.ExperimentScriptTarget)?.ExperimentCellGroupId);
		// The experiment part of the wrapper is disabled for any script not targeted at an
		// experiment, and also while _script is null.
		builder.AddComponentParameter(205, "DisableExperiment", _script?.Target is not headerDomains.ExperimentScriptTarget);
		builder.AddComponentParameter(206, "SelectedScriptId", _script?.Id);
		builder.AddComponentParameter(207, "CssClassScrollContainer", "flex-grow-1 overflow-hidden");
		builder.AddComponentParameter(208, "ChildContent", (RenderFragment)BuildScriptArea);
		builder.CloseComponent();
	}

	private void BuildScriptArea(RenderTreeBuilder builder)
	{
		builder.OpenElement(300, "div");
		builder.AddAttribute(301, "class", "flex-grow-1 p-2 bg-white border rounded d-flex flex-column gap-2");

		builder.OpenElement(302, "div");
		builder.AddAttribute(303, "class", "d-flex gap-2");
		builder.OpenComponent<Havit.Blazor.Components.Web.HxIcon>(304);
		builder.AddComponentParameter(305, "Icon", FontAwesomeIcon.Scroll);
		builder.CloseComponent();
		builder.OpenElement(306, "div");
		builder.AddAttribute(307, "class", "text-bold");
		builder.AddContent(308, _script?.Name);
		builder.CloseElement();
		builder.CloseElement();

		// Stays null when the load found no script, leaving only the header with an empty name.
		if (_command != null)
		{
			if (IsBuiltin)
			{
				builder.OpenComponent<ElInfo>(309);
				builder.AddComponentParameter(310, "ChildContent", (RenderFragment)(b =>
					b.AddContent(311, "Built-in test scripts cannot be modified. Duplicate or add to an experiment to modify.")));
				builder.CloseComponent();
			}

			// The banner appears only when the experiment info carries a LiveUpdate; its test
			// cells are shown as their tags joined by commas.
			if (_script?.ExperimentScriptInfo?.LiveUpdate is { } liveUpdate)
			{
				builder.OpenElement(312, "div");
				builder.AddAttribute(313, "class", "d-flex column-gap-2");
				builder.AddMarkupContent(314, "<div class=\"lua-script-page__live-icon\">LIVE</div>");
				builder.OpenElement(315, "div");
				builder.AddAttribute(316, "class", "d-flex column-gap-1");
				builder.AddContent(317, "Live Update - Experiment: ");
				builder.OpenElement(318, "span");
				builder.AddAttribute(319, "class", "text-semibold");
				builder.AddContent(320, liveUpdate.ExperimentInitialName);
				builder.AddContent(321, ",");
				builder.CloseElement();
				builder.AddContent(322, "Group ");
				builder.OpenElement(323, "span");
				builder.AddAttribute(324, "class", "text-semibold");
				builder.AddContent(325, liveUpdate.ExperimentCellGroupInitialName);
				builder.AddContent(326, ",");
				builder.CloseElement();
				builder.AddContent(327, "Test Cells: ");
				builder.OpenElement(328, "span");
				builder.AddAttribute(329, "class", "el-color-danger text-semibold");
				builder.AddContent(330, liveUpdate.TestCells.Select(cell => cell.TestCellTag).JoinByComma());
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
			}

			builder.OpenComponent<EditForm>(331);
			builder.AddComponentParameter(332, "Model", _command);
			// The CustomValidation inside the form is captured here; the field starts as a new
			// instance so OnSaveAsync has a target even before the form renders.
			builder.AddComponentParameter(333, "ChildContent", (RenderFragment<EditContext>)(context => b =>
			{
				b.OpenComponent<CustomValidation>(334);
				b.AddComponentReferenceCapture(335, value => _customValidation = (CustomValidation)value);
				b.CloseComponent();

				// Holds the reason returned by the last save; loading a script and starting a save
				// both clear it.
				if (_reason != null)
				{
					b.OpenElement(336, "div");
					b.OpenElement(337, "small");
					b.OpenComponent<ReasonSummary>(338);
					b.AddComponentParameter(339, "Reason", _reason);
					b.CloseComponent();
					b.CloseElement();
					b.CloseElement();
				}
			}));
			builder.AddComponentReferenceCapture(340, value => _editForm = (EditForm)value);
			builder.CloseComponent();

			builder.OpenComponent<ElSplitter>(341);
			builder.AddComponentParameter(342, "Id", "debug-splitter");
			builder.AddComponentParameter(343, "IsReverse", false);
			builder.AddComponentParameter(344, "InitialPosition", 200d);
			builder.AddComponentParameter(345, "CssClassFirstPanel", "d-flex");
			builder.AddComponentParameter(346, "CssClassSecondPanel", "flex-grow-1 d-flex flex-column");
			// The debugger panel is disabled unless an experiment is loaded and the script targets
			// an experiment, the same test BuildDebuggerPanel uses to choose its content.
			builder.AddComponentParameter(347, "IsFirstPanelDisabled", _experiment == null || _script?.Target is not headerDomains.ExperimentScriptTarget);
			builder.AddComponentParameter(348, "FirstPanel", (RenderFragment)BuildDebuggerPanel);
			builder.AddComponentParameter(349, "SecondPanel", (RenderFragment)BuildEditorPanel);
			builder.CloseComponent();
		}

		builder.CloseElement();
	}

	private void BuildDebuggerPanel(RenderTreeBuilder builder)
	{
		// Needs both the experiment from the subscription and an experiment target on the script;
		// otherwise only a placeholder text is shown.
		if (_experiment != null && _script?.Target is headerDomains.ExperimentScriptTarget target)
		{
			builder.OpenComponent<EditorDebuggerSidebar>(400);
			builder.AddComponentParameter(401, "Experiment", _experiment);
			builder.AddComponentParameter(402, "SelectedGroupId", target.ExperimentCellGroupId);
			builder.AddComponentParameter(403, "SelectedScriptId", _script.Id);
			builder.AddComponentParameter(404, "PreferredTestCellId", PreferredTestCellId);
			// The sidebar's choice flows back into the page parameter and the URL.
			builder.AddComponentParameter(405, "PreferredTestCellIdChanged", EventCallback.Factory.Create<Guid?>(this, OnPreferredTestCellIdChanged));
			builder.CloseComponent();
			return;
		}

		builder.AddMarkupContent(406, "<div>Available in experiment</div>");
	}

	private void BuildEditorPanel(RenderTreeBuilder builder)
	{
		builder.OpenElement(500, "div");
		builder.AddAttribute(501, "class", "flex-grow-1");
		builder.AddAttribute(502, "style", "width: 99%;");
		builder.OpenComponent<StandaloneCodeEditor>(503);
		builder.AddComponentParameter(504, "Id", _editorId);
		builder.AddComponentParameter(505, "CssClass", "h-99");
		builder.AddComponentParameter(506, "OnDidChangeModelContent", EventCallback.Factory.Create<ModelContentChangedEvent>(this, OnDidChangeModelContentAsync));
		// The editor may initialise after the load has run, when LoadScriptAsync found no editor
		// yet; setting the value on init covers that order.
		builder.AddComponentParameter(507, "OnDidInit", EventCallback.Factory.Create(this, SetEditorValueAsync));
		builder.AddComponentParameter(508, "ConstructionOptions", new Func<StandaloneCodeEditor, StandaloneEditorConstructionOptions>(ConstructionOptions));
		builder.AddComponentReferenceCapture(509, value => _editor = (StandaloneCodeEditor)value);
		builder.CloseComponent();
		builder.CloseElement();
	}

	/// <summary>
	/// Registers the page as a navigation listener, so OnNavigationChangingAsync can ask to save
	/// before leaving.
	/// </summary>
	protected override async Task OnParametersSetAsync()
	{
		NavigationService.AddListener(this);

		_firstEditorChange = true;

		// _loading is assigned before it is awaited, so OnAfterRenderAsync waits on the same load.
		// A missing script or a query error returns here, skipping the editor options and the
		// experiment subscription.
		if (!await (_loading = LoadScriptAsync(ScriptId)).ConfigureAwait(false))
		{
			return;
		}

		// Applies the read-only state of the newly loaded script to an editor that was already
		// created.
		UpdateEditorOptions();

		// Subscribe to experiment details
		if (ExperimentId != null)
		{
			_subscription?.Dispose();
			// The previous subscription is disposed first so only one stays live; updates pass
			// through FirstOrThrottle with the two intervals shown, and each one replaces
			// _experiment, re-renders and reapplies the editor options.
			_subscription = MappedServerConnection.Subscribe<Domain.Experiments.Contract.Dtos.ExperimentDto>(
				new Domain.Experiments.Contract.GetExperimentQuery
				{
					ExperimentId = ExperimentId.Value,
				}
			)
				.FirstOrThrottle(TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(2000))
				.SubscribeResult(
					e =>
					{
						_experiment = e.Item;
						StateHasChanged();
						UpdateEditorOptions();
					},
					"experiment subscription in lua editor"
				);
		}
		else
		{
			// The same page instance may move on to the plain script route; the experiment it
			// showed before is dropped with its subscription.
			_subscription?.Dispose();
			_subscription = null;
			_experiment = null;
		}
	}

	/// <summary>
	/// Autosave recovery runs only once, after the first render, because the AutosaveRecovery
	/// reference is captured during rendering and is not set before then. The script query may
	/// still be pending then; a recovered value waits for that load, which clears dirty and deletes
	/// the stored autosave, then replaces the loaded content in the command, is pushed into the
	/// editor and marks the page dirty, so it is autosaved again and leaving asks to save it.
	/// </summary>
	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		if (!firstRender)
		{
			return;
		}

		if (await _autosave.CheckRecoverAsync() is not { } obj)
		{
			return;
		}

		await _loading.ConfigureAwait(false);
		if (_command == null)
		{
			return;
		}

		_command.Content = obj;
		await SetEditorValueAsync().ConfigureAwait(false);
		await SetDirtyAsync(true).ConfigureAwait(false);
	}

	/// <summary>
	/// Before the editor reference is captured there is nothing to update; the construction options
	/// set the same read-only values when it is created.
	/// </summary>
	private void UpdateEditorOptions()
	{
		if (_editor == null)
		{
			return;
		}
		var options = new EditorUpdateOptions { ReadOnly = IsReadOnly, ReadOnlyMessage = GetReadOnlyMessage() };
		_editor.UpdateOptions(options);
	}

	/// <summary>
	/// replace: true swaps the current history entry instead of adding one for every test cell
	/// choice.
	/// </summary>
	private void OnPreferredTestCellIdChanged(Guid? testCellId)
	{
		PreferredTestCellId = testCellId;
		NavigationManager.NavigateTo(BuildNavigationPath(ScriptId, ExperimentId, testCellId), replace: true);
	}

	/// <summary>
	/// Returns false when nothing was found and also when the query reported an error, even if it
	/// still returned a script.
	/// </summary>
	private async Task<bool> LoadScriptAsync(Guid scriptId)
	{
		_pageLoadState = PageLoadState.IsLoading;
		var result = await ErrorHandledServerConnection.QueryAsync<headerDomains.Dtos.ScriptDto>(new GetScriptQuery { ScriptId = scriptId })
			.ConfigureAwait(false);
		// Set to Loaded first and then changed to NotFound below when no script came back.
		_pageLoadState = PageLoadState.Loaded;

		_script = result.Value;

		if (_script == null)
		{
			_pageLoadState = PageLoadState.NotFound;
			return false;
		}

		// A fresh command for each load, so edits from a previously shown script do not carry
		// over.
		_command = new CreateOrUpdateScriptCommand
		{
			Name = _script.Name,
			Description = _script.Description,
			ScriptTarget = _script.Target,
			ScriptId = _script.Id,
			Content = _script.Content,
		};

		await SetEditorValueAsync().ConfigureAwait(false);
		// Done after the editor value is set, so the freshly loaded content ends as not dirty;
		// clearing also stops and deletes the stored autosave.
		await SetDirtyAsync(false).ConfigureAwait(false);
		_reason = null;

		return !result.HasError;
	}

	/// <summary>
	/// Dirty starts autosaving; clean stops it and deletes the stored copy, so a saved or freshly
	/// loaded script offers no recovery later.
	/// </summary>
	private async Task SetDirtyAsync(bool dirty)
	{
		_isDirty = dirty;
		if (dirty)
		{
			_autosave.Start();
		}
		else
		{
			await _autosave.StopAndDeleteAsync().ConfigureAwait(false);
		}
	}

	private async Task SetEditorValueAsync()
	{
		if (_editor == null)
		{
			return;
		}

		// Sets an empty editor when no command exists or the content is not Lua content.
		await _editor.SetValue(_command?.Content is headerLuaDomains.LuaScriptContent c ? c.Code : "").ConfigureAwait(false);
	}

	private async Task<headerDomains.IScriptContent> GetEditorValueAsync()
	{
		// Wraps the editor text in new Lua content; before the editor exists it returns null.
		return _editor == null ? null! : new headerLuaDomains.LuaScriptContent(await _editor.GetValue().ConfigureAwait(false));
	}

	/// <summary>
	/// Value starts empty because the real code is set later through OnDidInit or
	/// SetEditorValueAsync.
	/// </summary>
	private StandaloneEditorConstructionOptions ConstructionOptions(StandaloneCodeEditor editor)
	{
		return new StandaloneEditorConstructionOptions
		{
			AutomaticLayout = true,
			Language = "lua",
			Value = "",
			ReadOnly = IsReadOnly,
			ReadOnlyMessage = GetReadOnlyMessage(),
			WordBasedSuggestions = true,
			Suggest = new SuggestOptions() { ShowSnippets = true, ShowWords = true, LocalityBonus = true, InsertMode = "insert" },
			Scrollbar = new EditorScrollbarOptions
			{
				AlwaysConsumeMouseWheel = false,
				VerticalHasArrows = true,
			},
		};
	}

	private MarkdownString GetReadOnlyMessage() => new() { Value = IsBuiltin ? "Built-in scripts cannot be edited" : "Editor is read-only" };

	/// <summary>
	/// Every content change except the first after a parameter set marks the page dirty and starts
	/// autosaving.
	/// </summary>
	private async Task OnDidChangeModelContentAsync(ModelContentChangedEvent obj)
	{
		if (!_firstEditorChange)
		{
			await SetDirtyAsync(true).ConfigureAwait(false);
		}

		_firstEditorChange = false;
	}

	/// <summary>
	/// Returns null when there is no script or nothing unsaved; callers read null as go ahead
	/// without saving.
	/// </summary>
	private async Task<AskForSaveDialogResult<headerDomains.Dtos.ScriptDto>?> AskForSaveAsync(bool showNoButton = true)
	{
		if (_script == null || !_isDirty)
		{
			return null;
		}

		return await _askForSaveDialog.ShowAsync(_script, showNoButton).ConfigureAwait(false);
	}

	private async Task OnDeleteAsync(headerDomains.Dtos.ScriptDto dto)
	{
		// Asks for confirmation before anything is deleted; a failed or cancelled dialog stops
		// here.
		var result = await _deleteDialog.ShowAsync([dto]).ConfigureAwait(false);
		if (!result.Successful)
		{
			return;
		}

		if (await ErrorHandledServerConnection.ExecuteAsync(new DeleteScriptCommand { ScriptIds = [dto.Id] }, "delete script").ConfigureAwait(false))
		{
			// After a successful delete the script's stored autosave is removed as well, then the
			// page navigates away to the experiment group or the script list.
			await ScriptLocalStorageService.DeleteFromLocalStorageAsync([dto.Id]).ConfigureAwait(false);
			if (IsExperimentContext)
			{
				var target = dto.Target as ExperimentScriptTarget;
				await ElNavigationService.NavigateToExperimentGroupAsync(target).ConfigureAwait(false);
			}
			else
			{
				await ElNavigationService.NavigateToScriptListAsync();
			}
		}
	}

	/// <summary>
	/// Cancel in the save dialog blocks the navigation. Answering No deletes the autosave, so no
	/// recovery is offered when the script is opened again.
	/// </summary>
	public async Task OnNavigationChangingAsync(ElNavigationContext context)
	{
		var result = await AskForSaveAsync().ConfigureAwait(false);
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
	/// For experiment scripts the dialog gets the experiment and cell group ids and names; for
	/// other targets it gets null.
	/// </summary>
	private async Task OnEditAsync(headerDomains.Dtos.ScriptDto dto)
	{
		CreateOrUpdateScriptDialog.CreateOrUpdateExperimentScriptInput? experimentOptions = null;
		if (dto.Target is headerDomains.ExperimentScriptTarget tg)
		{
			experimentOptions = new(tg.ExperimentId, tg.ExperimentInitialName, tg.ExperimentCellGroupId, tg.ExperimentCellGroupInitialName);
		}

		var result = await _createOrUpdateDialog.ShowAsync(dto.Id, experimentOptions).ConfigureAwait(false);
		// Only the name is copied back to the shown DTO; a null result, when the dialog was closed
		// without saving, keeps the old name.
		_script = _script! with { Name = result?.Name ?? _script.Name };
		// The page's Save sends its own command, so it takes the name and description the dialog
		// saved; else it would set the old ones again.
		if (result != null)
		{
			_command!.Name = result.Name;
			_command.Description = result.Description;
		}
	}

	/// <summary>
	/// The current editor text becomes the command content before sending; the returned reason is
	/// shown as a summary and applied to the form as validation.
	/// </summary>
	private async Task OnSaveAsync()
	{
		_reason = null;

		_command!.Content = await GetEditorValueAsync().ConfigureAwait(false);
		var x = await ServerConnection.ExecuteAsync(_command).ConfigureAwait(false);
		_reason = x.GetReasonForCompatibility();

		_customValidation.ApplyReasonAsValidation(_editForm.Model, x.GetReasonForCompatibility());

		// Only a save without errors clears dirty and deletes the autosave; on error the changes
		// stay dirty and keep being autosaved.
		if (!x.HasErrorForCompatibility())
		{
			await SetDirtyAsync(false).ConfigureAwait(false);
			ErrorService.LogSuccess("Script saved");
		}
	}

	private async Task OnDuplicateAsync(headerDomains.Dtos.ScriptDto dto)
	{
		// Asked without a No button; cancelling the save dialog or closing the duplicate dialog
		// without a result leaves the page unchanged.
		var result = await AskForSaveAsync(false).ConfigureAwait(false);
		if (result?.Cancelled == true)
		{
			return;
		}

		var duplicate = await _duplicateDialog.ShowAsync(dto.Id).ConfigureAwait(false);
		if (duplicate == null)
		{
			return;
		}

		// When the answer was not to save, the autosave is deleted before leaving for the
		// duplicate.
		if (result?.Save == false)
		{
			await _autosave.StopAndDeleteAsync().ConfigureAwait(false);
		}

		await OnOpenScriptAsync(duplicate).ConfigureAwait(false);
		ErrorService.LogSuccess($"Opened duplicate \"{duplicate.Name}\"");
	}

	private async Task OnExportAsync(headerDomains.Dtos.ScriptDto dto)
	{
		// Offers to save first without a No button; only Cancel stops the export.
		var result = await AskForSaveAsync(false).ConfigureAwait(false);
		if (result?.Cancelled == true)
		{
			return;
		}

		await _exportDialog.ShowAsync(dto).ConfigureAwait(false);
	}

	private async Task OnOpenScriptAsync(headerDomains.Dtos.ScriptListItemDto dto)
	{
		await ElNavigationService.NavigateToEditorAsync(dto).ConfigureAwait(false);
	}

	/// <summary>
	/// Unregisters the navigation listener and ends the experiment subscription, so no further
	/// updates reach this page.
	/// </summary>
	public void Dispose()
	{
		NavigationService.RemoveListener(this);
		_subscription?.Dispose();
		_subscription = null;
		_experiment = null;
	}
}
