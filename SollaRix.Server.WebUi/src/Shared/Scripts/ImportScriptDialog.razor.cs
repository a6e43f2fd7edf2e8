/*
 * Renders, in code rather than markup, a dialog that collects script files dropped or picked in
 * the browser, lists them in an editable grid and sends them to the server as one import command.
 * ShowAsync resets the per-opening state, picks an experiment or master-data target and opens the
 * dialog. The form template wires a drop zone, a remove-selected button and a grid to handlers
 * that all change the same input's Files list. OnDropAsync reads each accepted file as Base64 and
 * rebuilds the grid's provider, while the removal handlers only reload the grid. The dialog, drop
 * zone and grid are reached through references captured during rendering, so ShowAsync needs the
 * component already rendered and the form handlers run only while the form is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;

namespace SollaRix.Server.WebUi.Shared.Scripts;

public class ImportScriptDialog : ComponentBase
{
	[Inject]
	private IErrorService ErrorService { get; set; } = default!;

	[Inject]
	private IServerConnection ServerConnection { get; set; } = default!;

	private ElDialogEditForm<ImportScriptCommandInput> _dialog = default!;
	private bool _dropZoneError;
	private HxInputFileDropZone _hxDropZone = default!;
	private ElGrid<ImportScriptCommandItemInput> _grid = default!;

	/// <summary>
	/// Sequence numbers are fixed literals so the renderer can match frames between renders; a new
	/// frame needs its own number in source order.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElDialogEditForm<ImportScriptCommandInput>>(0);
		builder.AddComponentParameter(1, "ButtonText", "Import");
		builder.AddComponentParameter(2, "Centered", false);
		builder.AddComponentParameter(3, "ButtonIcon", FontAwesomeIcon.FileImport);
		builder.AddComponentParameter(4, "Title", (Func<ImportScriptCommandInput, string>)(_ => "Import Test Scripts"));
		// Confirm stays disabled until at least one file has been accepted into the list.
		builder.AddComponentParameter(5, "ConfirmDisabled", (Func<ImportScriptCommandInput, bool>)(input => input.Files.Count < 1));
		builder.AddComponentParameter(6, "OnConfirmClick", EventCallback.Factory.Create<ImportScriptCommandInput>(this, input => OnConfirmClickAsync(input)));
		// The template gets the dialog's current input, and every handler built inside BuildForm
		// and BuildRow closes over that same input.
		builder.AddAttribute(7, "FormTemplate", (RenderFragment<ImportScriptCommandInput>)(input => formBuilder => BuildForm(formBuilder, input)));
		// The reference is captured only after the first render, which is why ShowAsync can't run
		// before this component has rendered.
		builder.AddComponentReferenceCapture(8, component => _dialog = (ElDialogEditForm<ImportScriptCommandInput>)component);
		builder.CloseComponent();
	}

	private void BuildForm(RenderTreeBuilder builder, ImportScriptCommandInput input)
	{
		builder.OpenElement(0, "div");
		// The banner shows the state left by the last drop. It is set when a file is rejected,
		// cleared by each accepted file, and reset only by ShowAsync.
		if (_dropZoneError)
		{
			builder.OpenComponent<ElError>(1);
			builder.AddComponentParameter(2, "CssClass", "d-block");
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "File size exceeded or not a valid script file")));
			builder.CloseComponent();
		}
		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "p-1 border-1 rounded");
		builder.AddAttribute(6, "data-hotkey", "a");
		builder.AddAttribute(7, "data-modifier", "alt");
		builder.OpenComponent<HxInputFileDropZone>(8);
		builder.AddComponentParameter(9, "CssClass", "p-3");
		builder.AddComponentParameter(10, "Multiple", true);
		builder.AddComponentParameter(11, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, async ev => await OnDropAsync(ev, input).ConfigureAwait(false)));
		builder.AddAttribute(12, "NoFilesTemplate", (RenderFragment)(content =>
		{
			content.OpenElement(0, "div");
			content.AddAttribute(1, "class", "text-center h4");
			content.OpenComponent<HxIcon>(2);
			content.AddComponentParameter(3, "Icon", (IconBase)FontAwesomeIcon.Scroll);
			content.CloseComponent();
			content.CloseElement();
			content.AddMarkupContent(4, "<div>Drop or click to add scripts</div>");
		}));
		// OnDropAsync resets the drop zone through this reference after each non-empty drop, so
		// the same files can be dropped again.
		builder.AddComponentReferenceCapture(13, component => _hxDropZone = (HxInputFileDropZone)component);
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(14, "div");
		builder.OpenComponent<MicrosoftLikeToolbar>(15);
		builder.AddComponentParameter(16, "CssToolbar", "tiny underline mb-2");
		builder.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<ElButton>(0);
			content.AddComponentParameter(1, "Icon", FontAwesomeIcon.TrashCan);
			// Enabled is computed at render time from the grid's last reported selection.
			content.AddComponentParameter(2, "Enabled", _selectedItems.Any());
			content.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRemoveSelectedAsync(input)));
			content.CloseComponent();
		}));
		builder.CloseComponent();
		builder.OpenComponent<ElGrid<ImportScriptCommandItemInput>>(18);
		builder.AddComponentParameter(19, "ItemKeySelector", (Func<ImportScriptCommandItemInput, Guid>)(dto => dto.Id));
		// The provider is read at render time, so replacing _dataProvider in a handler reaches the
		// grid on the next render of this template.
		builder.AddComponentParameter(20, "DataProvider", (IElGridDataProvider<ImportScriptCommandItemInput>)_dataProvider);
		builder.AddComponentParameter(21, "OnDeleteKey", EventCallback.Factory.Create<ImportScriptCommandItemInput[]>(this, _ => OnRemoveSelectedAsync(input)));
		builder.AddComponentParameter(22, "Settings", new ElGridSettings { EnableMultiSelect = true, InitialPageSize = 15 });
		builder.AddComponentParameter(23, "SelectedItems", _selectedItems);
		// The grid reports selection changes here. OnRemoveSelectedAsync and the toolbar's Enabled
		// flag both read this array.
		builder.AddComponentParameter(24, "SelectedItemsChanged", EventCallback.Factory.Create<ImportScriptCommandItemInput[]>(this, value => _selectedItems = value));
		builder.AddAttribute(25, "TableHeadTemplate", (RenderFragment)(content => content.AddMarkupContent(0, "<th>Name</th>\n<th>Type</th>\n<th></th>")));
		builder.AddAttribute(26, "TableRowTemplate", (RenderFragment<ImportScriptCommandItemInput>)(script => rowBuilder => BuildRow(rowBuilder, script, input)));
		builder.AddComponentReferenceCapture(27, component => _grid = (ElGrid<ImportScriptCommandItemInput>)component);
		builder.CloseComponent();
		builder.CloseElement();
	}

	private void BuildRow(RenderTreeBuilder builder, ImportScriptCommandItemInput script, ImportScriptCommandInput input)
	{
		builder.OpenComponent<ElGridCell>(0);
		builder.AddComponentParameter(1, "ResponsiveLabel", "Name");
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<HxInputText>(0);
			content.AddComponentParameter(1, "InputSize", (InputSize?)InputSize.Small);
			content.AddComponentParameter(2, "Value", script.Name);
			// Editing the name changes the item inside input.Files directly, so the edited name is
			// what OnConfirmClickAsync sends.
			content.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, value => script.Name = value));
			content.AddComponentParameter(4, "ValueExpression", (Expression<Func<string>>)(() => script.Name));
			content.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenComponent<ElGridCell>(3);
		builder.AddComponentParameter(4, "CssClass", "w-input-7");
		builder.AddComponentParameter(5, "ResponsiveLabel", "Type");
		builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, script.ScriptType.ToDescriptionString())));
		builder.CloseComponent();

		builder.OpenComponent<ElGridCell>(7);
		builder.AddComponentParameter(8, "CssClass", "w-input-3");
		builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<ElButton>(0);
			content.AddComponentParameter(1, "Icon", FontAwesomeIcon.TrashCan);
			// Removes just this row's item, unlike the toolbar button, which removes the whole
			// selection.
			content.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnScriptItemRemoveAsync(script, input)));
			content.CloseComponent();
		}));
		builder.CloseComponent();
	}

	public async Task ShowAsync(ImportExperimentScriptInput? experimentScriptInput = null)
    {
    	// Clears the error left by an earlier opening, before the dialog shows again.
    	_dropZoneError = false;
		// Starts the grid empty. The new input below gets a fresh Files list.
		_dataProvider = new InMemoryElGridDataProvider<ImportScriptCommandItemInput>(new List<ImportScriptCommandItemInput>());

		// Passing experiment data selects an experiment target built from its ids and initial
		// names. Passing null imports into master data.
		ImportScriptCommandInput input = new()
		{
			ScriptTarget = experimentScriptInput is not null
				? new ExperimentScriptTarget()
				{
					ExperimentId = experimentScriptInput.ExperimentId,
					ExperimentCellGroupId = experimentScriptInput.CellGroupId,
					ExperimentInitialName = experimentScriptInput.ExperimentInitialName,
					ExperimentCellGroupInitialName = experimentScriptInput.CellGroupInitialName
				}
				: new MasterDataScriptTarget()
		};
		
        ElDialogResult<ImportScriptCommandInput> result = await _dialog.ShowDialogAsync(input).ConfigureAwait(false);
		
    }
    private async Task OnConfirmClickAsync(ImportScriptCommandInput input)
    {
        ImportScriptCommand command = new()
        {
            ScriptTarget = input.ScriptTarget,
            Files = input.Files.Select(item => new ImportScriptCommandItem(
                item.Name,
                item.ScriptType,
                item.ContentBase64)).ToArray()
        };

        // Clears errors from an earlier attempt, so only the reason from this call is shown.
        _dialog.ClearValidationErrors();
        var result = await ServerConnection.ExecuteAsync(command).ConfigureAwait(false);
        // A reason returned by the server is shown as validation errors on the dialog.
        await _dialog.ApplyReasonAsValidationAndAcknowledgeAsync(result.GetReasonForCompatibility()).ConfigureAwait(false);
    }

    private async Task OnDropAsync(InputFileChangeEventArgs ev, ImportScriptCommandInput input)
    {
		// Clears the last server validation errors as soon as the file list changes.
		_dialog.ClearValidationErrors();
		IReadOnlyList<IBrowserFile> files;
		try
		{
			// GetMultipleFiles throws when more than 50 files are chosen. The catch resets the
			// drop zone and logs the error, so nothing from that drop is added.
			files = ev.GetMultipleFiles(50);
		}
		catch (Exception e)
		{
			await _hxDropZone.ResetAsync();
			ErrorService.LogError(e);
			return;
		}

		foreach (IBrowserFile file in files)
        {
            ScriptTypeDto? scriptType = GetTypeFromFileName(file.Name);
            // A file over 5,000,000 bytes or with an unknown extension stops the loop: the rest of
            // the drop is skipped, and the files added before it are listed below.
            if (file.Size > 5000000 || !scriptType.HasValue)
            {
				_dropZoneError = true;
                break;
            }
			// An accepted file clears the banner, so a later good drop hides the error from an
			// earlier bad one.
			_dropZoneError = false;
			// Passing the file's own size as the limit lifts the stream's default cap. The
			// 5,000,000 byte check above is the only size limit here.
			await using Stream stream = file.OpenReadStream(file.Size);
            // The memory stream wraps a buffer of exactly the stream's length, so the copy fills
            // that buffer and cannot grow past it.
            byte[] data = new byte[stream.Length];
            await using MemoryStream memoryStream = new(data);
            await stream.CopyToAsync(memoryStream).ConfigureAwait(false);
            string content64 = Convert.ToBase64String(memoryStream.ToArray());
			input.Files.Add(new ImportScriptCommandItemInput(
                Guid.NewGuid(),
                scriptType.Value,
                content64
				) { Name = Path.GetFileNameWithoutExtension(file.Name) });

		}

        // The grid reloads whenever the drop held any file, even if the first file was rejected
        // and nothing was added.
        if(files.Any())
        {
			await _hxDropZone.ResetAsync().ConfigureAwait(false);
			// A new provider is built over the current Files list, and the reload then redraws the
			// rows from it.
			_dataProvider = new InMemoryElGridDataProvider<ImportScriptCommandItemInput>(input.Files);
			await _grid.StartOrReloadAsync(false).ConfigureAwait(false);
		}
        
    }
    private async Task OnScriptItemRemoveAsync(ImportScriptCommandItemInput scriptItem, ImportScriptCommandInput input)
    {
		// List.Remove uses record value equality. Each item gets its own Guid from Guid.NewGuid,
		// so only this row's entry matches.
		input.Files.Remove(scriptItem);
		await _grid.StartOrReloadAsync(false);
	}
	private async Task OnRemoveSelectedAsync(ImportScriptCommandInput input)
	{

		// Each selected item is removed by value equality from Files; the selection array itself
		// is left as it is.
		foreach (ImportScriptCommandItemInput item in _selectedItems)
			input.Files.Remove(item);
		

		await _grid.StartOrReloadAsync(false);
	}


    private ScriptTypeDto? GetTypeFromFileName(string filename)
    {
        // Lower-casing makes the match ignore case: "Init.LUA" gives ".lua" and maps to Lua. Any
        // other extension, or none, returns null and OnDropAsync rejects the file.
        switch (Path.GetExtension(filename).ToLower())
        {
			case ".elc2":
				return ScriptTypeDto.ESSF3;
            case ".lua":
				return ScriptTypeDto.Lua;
            default:
                return null;
        }

    }

    private ImportScriptCommandItemInput[] _selectedItems = Array.Empty<ImportScriptCommandItemInput>();
    private InMemoryElGridDataProvider<ImportScriptCommandItemInput> _dataProvider = new (new List<ImportScriptCommandItemInput>());


	/// <summary>
	/// When this record is passed to ShowAsync, the import goes to that experiment and cell group
	/// instead of master data.
	/// </summary>
	public record ImportExperimentScriptInput(Guid ExperimentId, Guid CellGroupId, string ExperimentInitialName, string CellGroupInitialName);

	private record ImportScriptCommandInput
	{
		public IScriptTarget ScriptTarget { get; init; } = new MasterDataScriptTarget();
		/// <summary>
		/// The list has only a getter and is changed in place by the drop and removal handlers, so
		/// the grid and the command read the same list.
		/// </summary>
		public List<ImportScriptCommandItemInput> Files { get; } = new();
	}

	private record ImportScriptCommandItemInput(Guid Id, ScriptTypeDto ScriptType, string ContentBase64)
	{
		public string Name { get; set; } = ""!;
	}
}
