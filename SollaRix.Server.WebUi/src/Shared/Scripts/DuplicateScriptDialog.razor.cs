/*
 * Shows a modal for duplicating an existing script and returns a list item for the copy, or null.
 * ShowAsync loads the source script and asks the server for a suggested copy name. It fills the
 * shared _command and the type and target selections from the source, then opens the dialog and
 * waits for its result. The render tree binds name, description, type and target inputs to those
 * fields, and the change handlers rewrite _command. Confirming sends _command to the server. Its
 * reason is shown as validation, and an entity result closes the dialog with the new id, which
 * ShowAsync copies into the returned item.
 */
using System.Runtime.InteropServices;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace SollaRix.Server.WebUi.Shared.Scripts;

public class DuplicateScriptDialog : ComponentBase
{
	/// <summary>
	/// Replaced by the instance captured while rendering, so OnDuplicateAsync reports reasons
	/// through the validator that is actually in the form.
	/// </summary>
	private CustomValidation _customValidation = new();

	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<ElDialog<Guid, Guid>>(0);
		__builder.AddComponentParameter(1, "ButtonText", "Duplicate");
		__builder.AddComponentParameter(2, "ButtonIcon", SollaRix.Server.WebUi.Shared.Icons.FontAwesomeIcon.Copy);
		// The title follows the command's current name, which is the suggested copy name or the
		// user's edit, not the source name.
		__builder.AddComponentParameter(3, "Title", (Func<Guid, string>)((Guid _) => "Duplicate " + _command.Name));
		// The Guid supplied by the dialog is ignored; the confirm button always executes the
		// shared _command that the inputs edit.
		__builder.AddComponentParameter(4, "OnConfirmClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Guid>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Guid>(this, () => OnDuplicateAsync(_command))));
		__builder.AddAttribute(5, "BodyTemplate", (Microsoft.AspNetCore.Components.RenderFragment<Guid>)delegate (Guid context)
		{
			return delegate (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
			{
				__builder2.OpenComponent<EditForm>(6);
				__builder2.AddComponentParameter(7, "Model", _command);
				__builder2.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<EditContext>)((EditContext _) => delegate (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3)
				{
					__builder3.OpenComponent<CustomValidation>(9);
					__builder3.AddComponentReferenceCapture(10, delegate (object __value)
					{
						_customValidation = (CustomValidation)__value;
					});
					__builder3.CloseComponent();
					__builder3.AddMarkupContent(11, "\n\t\t\t\t");
					__builder3.OpenComponent<TechnicalErrorSummary>(12);
					// The command's Name property is kept out of the summary; the Name input below
					// is bound to that same property.
					__builder3.AddComponentParameter(13, "PropertiesNotToShow", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<List<(object Model, string PropertyName)>>(new List<(object Model, string PropertyName)> { (_command, "Name") }));
					__builder3.CloseComponent();
					__builder3.AddMarkupContent(14, "\n\n\t\t\t\t");
					__builder3.OpenElement(15, "div");
					__builder3.AddMarkupContent(16, "<label class=\"form-label d-block\">Type</label>\n\t\t\t\t\t");
					__builder3.OpenComponent<HxRadioButtonList<ScriptTypeDto, ScriptTypeDto>>(17);
					__builder3.AddComponentParameter(18, "Data", ComposerTypes);
					// Only a composer source can switch type. _isComposerInitial is false for a
					// Python source, so its type stays locked.
					__builder3.AddComponentParameter(19, "Enabled", _isComposerInitial);
					__builder3.AddComponentParameter(20, "Inline", true);
					__builder3.AddComponentParameter(21, "Value", _selectedComposerType);
					__builder3.AddComponentParameter(22, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<ScriptTypeDto>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<ScriptTypeDto>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value =>
					{
						_selectedComposerType = __value;
						OnTypeChange();
						return Task.CompletedTask;
					}, _selectedComposerType))));
					__builder3.AddComponentParameter(23, "ValueExpression", (System.Linq.Expressions.Expression<Func<ScriptTypeDto>>)(() => _selectedComposerType));
					__builder3.CloseComponent();
					__builder3.CloseElement();
					// The target choice appears only for sources with an experiment target.
					// Otherwise the command keeps the source target that ShowAsync copied.
					if (_experimentScriptTarget != null)
					{
						__builder3.OpenElement(24, "div");
						__builder3.AddMarkupContent(25, "<label class=\"form-label d-block\">Target</label>\n\t\t\t\t\t\t");
						__builder3.OpenComponent<HxRadioButtonList<string, string>>(26);
						// Sort key 0 for "Database" and 1 for anything else, so Database is listed
						// first.
						__builder3.AddComponentParameter(27, "ItemSortKeySelector", (Func<string, IComparable>)((string target) => (IComparable)((target == "Database") ? 0 : 1)));
						__builder3.AddComponentParameter(28, "Data", ScriptTargets);
						__builder3.AddComponentParameter(29, "Inline", true);
						__builder3.AddComponentParameter(30, "Value", _selectedScriptTarget);
						__builder3.AddComponentParameter(31, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value =>
						{
							_selectedScriptTarget = __value;
							OnTargetTypeChange();
							return Task.CompletedTask;
						}, _selectedScriptTarget))));
						__builder3.AddComponentParameter(32, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => _selectedScriptTarget));
						__builder3.CloseComponent();
						__builder3.CloseElement();
					}
					__builder3.OpenComponent<HxInputText>(33);
					__builder3.AddComponentParameter(34, "Label", "Name");
					__builder3.AddComponentParameter(35, "Value", _command.Name);
					__builder3.AddComponentParameter(36, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, delegate (string __value)
					{
						_command.Name = __value;
					}, _command.Name))));
					__builder3.AddComponentParameter(37, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => _command.Name));
					__builder3.CloseComponent();
					__builder3.AddMarkupContent(38, "\n\t\t\t\t");
					__builder3.OpenComponent<HxInputTextArea>(39);
					__builder3.AddComponentParameter(40, "InputCssClass", "create-script-dialog__description");
					__builder3.AddComponentParameter(41, "Label", "Description");
					__builder3.AddComponentParameter(42, "Value", _command.Description);
					__builder3.AddComponentParameter(43, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, delegate (string __value)
					{
						_command.Description = __value;
					}, _command.Description))));
					__builder3.AddComponentParameter(44, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => _command.Description));
					__builder3.CloseComponent();
				}));
				__builder2.AddComponentReferenceCapture(45, delegate (object __value)
				{
					_editForm = (EditForm)__value;
				});
				__builder2.CloseComponent();
			};
		});
		__builder.AddComponentReferenceCapture(46, delegate (object __value)
		{
			_dialog = (ElDialog<Guid, Guid>)__value;
		});
		__builder.CloseComponent();
	}

	[Inject]
	private IErrorService ErrorService { get; set; }

	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; }

	[Inject]
	private IServerConnection ServerConnection { get; set; }

	/// <summary>
	/// Order matters: index 0 is treated as the composer type by IsComposer and ShowAsync, and
	/// index 1 as Python.
	/// </summary>
	private static readonly ScriptTypeDto[] ComposerTypes = [ScriptTypeDto.ComposerJson, ScriptTypeDto.Python];

	private ElDialog<Guid, Guid> _dialog;

	/// <summary>
	/// Index 0 stands for a master-data target and index 1 for the experiment target.
	/// IsExperimentTargetSelected and ShowAsync rely on this order.
	/// </summary>
	private static readonly string[] ScriptTargets = ["Database", "Current Cell Group"];

	private ScriptTypeDto _selectedComposerType = ComposerTypes[0];
	private string _selectedScriptTarget;
	private EditForm _editForm;
	private bool IsComposer => _selectedComposerType == ComposerTypes[0];
	private bool IsExperimentTargetSelected => _selectedScriptTarget == ScriptTargets[1];

	private bool _isComposerInitial;
	private DuplicateScriptCommand _command;
	private ExperimentScriptTarget _experimentScriptTarget;
	private string _sourceScriptName;

	/// <summary>
	/// Returns null when the script cannot be loaded or the dialog is closed without a successful
	/// duplicate.
	/// </summary>
	public async Task<ScriptListItemDto> ShowAsync( Guid scriptId )
	{
		var scriptResult = await ErrorHandledServerConnection.QueryAsync(new GetScriptQuery { ScriptId = scriptId });
		var script = scriptResult.Value;
		// No dialog is shown when the query yields no script.
		if(script == null)
		{
			return null;
		}

		_sourceScriptName = script.Name;

		// A null source name is sent as an empty string. If this query yields no value, the
		// command starts with a null name.
		var scriptDuplicateName = await ErrorHandledServerConnection.QueryAsync(
				new GetScriptDuplicateNameQuery
				{
					OldScriptName = script.Name ?? string.Empty,
					Target = script.Target
				});

		_experimentScriptTarget = script.Target as ExperimentScriptTarget;
		_selectedComposerType = script.Content is ComposerScriptContent ? ComposerTypes[0] : ComposerTypes[1];
		// Any target other than MasterDataScriptTarget preselects "Current Cell Group".
		_selectedScriptTarget = script.Target is MasterDataScriptTarget ? ScriptTargets[0] : ScriptTargets[1];
		// Captured once per show, so switching the type later does not change whether the type
		// list is enabled.
		_isComposerInitial = IsComposer;
		_command = new DuplicateScriptCommand
		{
			Name = scriptDuplicateName.Value?.Name,
			ScriptId = script.Id,
			Description = script.Description,
			ScriptTarget = script.Target,
			TargetScriptType = _selectedComposerType
		};
		// Re-renders with the newly built command and selections before the dialog opens.
		StateHasChanged();
		// After this await the code may run off the renderer's context; it only reads fields and
		// builds the returned item.
		var dialogResult = await _dialog.ShowAsync().ConfigureAwait(false);
		if(!dialogResult.Successful)
		{
			return null;
		}

		// Built from _command after confirmation, so it carries the user's edited name,
		// description, type and target.
		return new ScriptListItemDto
		{
			Id = dialogResult.Value,
			Name = _command.Name ?? "",
			Description = _command.Description,
			ScriptType = _command.TargetScriptType ?? _selectedComposerType,
			Target = _command.ScriptTarget
		};
	}

	/// <summary>
	/// Called from the dialog's confirm button; the dialog stays open unless the server returns an
	/// entity id.
	/// </summary>
	private async Task OnDuplicateAsync( DuplicateScriptCommand command )
	{
		// Uses the plain connection, so a failure comes back as a result whose reason can be shown
		// in the form.
		var result = await ServerConnection.ExecuteAsync(command).ConfigureAwait(false);
		// Applied after every execution, so earlier messages are refreshed by each new result.
		_customValidation.ApplyReasonAsValidation(_editForm.Model, result.GetReasonForCompatibility());
		// Only an entity result closes the dialog. Its id becomes the Guid that ShowAsync reads
		// from the dialog result.
		if(result is EntityCommandResultDto { EntityId: var entityId })
		{
			await _dialog.HideAsync(entityId).ConfigureAwait(false);
			// The success message uses the source name captured in ShowAsync and the name actually
			// submitted.
			ErrorService.LogSuccess($"Duplicated \"{_sourceScriptName}\" to \"{command.Name}\"");
		}
	}

	/// <summary>
	/// Keeps the command's target type in step with the radio selection made through the
	/// ValueChanged handler.
	/// </summary>
	private void OnTypeChange()
	{
		_command.TargetScriptType = IsComposer ? ScriptTypeDto.ComposerJson : ScriptTypeDto.Python;
	}

	/// <summary>
	/// Switching to "Database" sets a new MasterDataScriptTarget. Switching back to "Current Cell
	/// Group" restores the experiment target captured in ShowAsync, so that choice returns the
	/// source's own target each time.
	/// </summary>
	private void OnTargetTypeChange()
	{
		if(IsExperimentTargetSelected)
		{
			_command.ScriptTarget = _experimentScriptTarget;
		}
		else
		{
			_command.ScriptTarget = new MasterDataScriptTarget();
		}
	}
}
