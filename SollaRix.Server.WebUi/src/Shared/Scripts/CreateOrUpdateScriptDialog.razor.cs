/*
 * A Blazor dialog for creating or editing a script. Its markup is built by hand in
 * BuildRenderTree: an ElDialog that hosts an EditForm. Callers await one of the two ShowAsync
 * overloads. Each overload resets the component's fields, builds a fresh
 * CreateOrUpdateScriptCommand and opens the dialog. The confirm button runs OnConfirmAsync, which
 * sends the command to the server, turns any returned reason into form validation and closes the
 * dialog only when there are no errors. The type and target radio lists rewrite the command's
 * Content and ScriptTarget. Both ShowAsync overloads use the _dialog reference captured during
 * rendering, so the component must have rendered before either is called.
 */
using System.Linq.Expressions;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Scripts;

public class CreateOrUpdateScriptDialog : ComponentBase
{
	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;

	[Inject]
	private IServerConnection ServerConnection { get; set; } = null!;

	/// <summary>
	/// The order matters: IsComposerSelected compares against index 0, and the edit overload maps
	/// non-composer content to index 1.
	/// </summary>
	private static readonly ScriptTypeDto[] ComposerTypes =
	{
		ScriptTypeDto.Composer,
		ScriptTypeDto.Manual
	};

	/// <summary>
	/// The create overload does not reset this field. A new script therefore starts with whatever
	/// type was selected last, including a type loaded by the edit overload.
	/// </summary>
	private ScriptTypeDto _selectedComposerType = ComposerTypes[0];

	/// <summary>
	/// Both ShowAsync overloads assign this before anything reads IsExperimentTargetSelected.
	/// </summary>
	private IScriptTarget _selectedScriptTarget = null!;

	private ElDialog<CreateOrUpdateScriptCommand, CreateOrUpdateScriptOutput> _dialog = null!;

	private CreateOrUpdateScriptCommand _command = null!;
	private bool _isNew;
	private bool _isBuiltIn;
	private bool _hasExecutions;
	private EditForm _editForm = null!;
	/// <summary>
	/// Set only when the dialog is opened from an experiment context. Together with _isNew, it
	/// controls whether the target radio list is shown.
	/// </summary>
	private CreateOrUpdateExperimentScriptInput? _experimentScriptInput;
	/// <summary>
	/// Holds the server's reason from the last failed confirm, which the ReasonSummary displays. It
	/// is cleared on success and when the dialog hides.
	/// </summary>
	private ReasonDto? _reason;
	/// <summary>
	/// Replaced by the instance captured at sequence 10 once the form renders.
	/// </summary>
	private CustomValidation _customValidation = new();

	private bool IsComposerSelected
	{
		get { return _selectedComposerType == ComposerTypes[0]; }
	}

	private bool IsExperimentTargetSelected
	{
		get { return _selectedScriptTarget is ExperimentScriptTarget; }
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElDialog<CreateOrUpdateScriptCommand, CreateOrUpdateScriptOutput>>(0);
		// Title is a function of the command the dialog was shown with, so in edit mode it shows
		// the name as loaded.
		builder.AddComponentParameter(1, "Title", new Func<CreateOrUpdateScriptCommand, string>(command => _isNew ? "Create Test Script" : "Edit " + command.Name));
		builder.AddComponentParameter(2, "ButtonText", _isNew ? "Create" : "Update");
		builder.AddComponentParameter(3, "OnConfirmClick", EventCallback.Factory.Create<CreateOrUpdateScriptCommand>(this, OnConfirmAsync));
		builder.AddComponentParameter(4, "OnHiding", EventCallback.Factory.Create<ModalHidingEventArgs>(this, OnHiding));
		builder.AddAttribute(5, "BodyTemplate", (RenderFragment<CreateOrUpdateScriptCommand>)(command => bodyBuilder =>
		{
			bodyBuilder.OpenComponent<EditForm>(6);
			bodyBuilder.AddComponentParameter(7, "Model", command);
			bodyBuilder.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(_ => formBuilder =>
			{
				formBuilder.OpenComponent<CustomValidation>(9);
				formBuilder.AddComponentReferenceCapture(10, value => _customValidation = (CustomValidation)value);
				formBuilder.CloseComponent();

				// Shown only after a confirm returned a reason. It lists errors but leaves out
				// those for the Name property.
				if (_reason is not null)
				{
					formBuilder.OpenComponent<ReasonSummary>(11);
					formBuilder.AddComponentParameter(12, "PropertiesNotToShow", new[] { "Name" });
					formBuilder.AddComponentParameter(13, "ErrorsOnly", true);
					formBuilder.AddComponentParameter(14, "Reason", _reason);
					formBuilder.CloseComponent();
				}

				formBuilder.OpenElement(15, "div");
				formBuilder.AddMarkupContent(16, "<label class=\"form-label d-block\">Type</label>\n\t\t\t\t\t");
				formBuilder.OpenComponent<HxRadioButtonList<ScriptTypeDto, ScriptTypeDto>>(17);
				formBuilder.AddComponentParameter(18, "Data", (IEnumerable<ScriptTypeDto>)ComposerTypes);
				// The type can only be chosen while creating; edit mode keeps the content type of
				// the loaded script.
				formBuilder.AddComponentParameter(19, "Enabled", (bool?)_isNew);
				formBuilder.AddComponentParameter(20, "Inline", true);
				formBuilder.AddComponentParameter(21, "Value", _selectedComposerType);
				formBuilder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<ScriptTypeDto>(this, value =>
				{
					_selectedComposerType = value;
					OnCreateTypeChange();
				}));
				formBuilder.AddComponentParameter(23, "ValueExpression", (Expression<Func<ScriptTypeDto>>)(() => _selectedComposerType));
				formBuilder.CloseComponent();
				formBuilder.CloseElement();

				// The target choice appears only when creating from an experiment context.
				// Otherwise the target set by ShowAsync stays as it is.
				if (_experimentScriptInput is not null && _isNew)
				{
					formBuilder.OpenElement(24, "div");
					formBuilder.AddMarkupContent(25, "<label class=\"form-label d-block\">Target</label>\n\t\t\t\t\t\t");
					formBuilder.OpenComponent<HxRadioButtonList<IScriptTarget, IScriptTarget>>(26);
					// Key 0 puts Database (master data) before the cell group (key 1).
					formBuilder.AddComponentParameter(27, "ItemSortKeySelector", new Func<IScriptTarget, IComparable>(target => target is MasterDataScriptTarget ? 0 : 1));
					formBuilder.AddComponentParameter(28, "ItemTextSelector", new Func<IScriptTarget, string>(target => target is MasterDataScriptTarget ? "Database" : "Current Cell Group"));
					formBuilder.AddComponentParameter(29, "Data", (IEnumerable<IScriptTarget>)new IScriptTarget[] { new MasterDataScriptTarget(), GetExperimentScriptTarget(_experimentScriptInput) });
					formBuilder.AddComponentParameter(30, "Inline", true);
					formBuilder.AddComponentParameter(31, "Value", _selectedScriptTarget);
					formBuilder.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<IScriptTarget>(this, value =>
					{
						_selectedScriptTarget = value;
						OnTargetTypeChange();
					}));
					formBuilder.AddComponentParameter(33, "ValueExpression", (Expression<Func<IScriptTarget>>)(() => _selectedScriptTarget));
					formBuilder.CloseComponent();
					formBuilder.CloseElement();
				}

				formBuilder.OpenComponent<HxInputText>(34);
				// Name is locked for built-in scripts and for experiment scripts that already have
				// executions. Description is locked only for built-in scripts.
				formBuilder.AddComponentParameter(35, "Enabled", (bool?)(!_isBuiltIn && !_hasExecutions));
				formBuilder.AddComponentParameter(36, "Label", "Name");
				formBuilder.AddComponentParameter(37, "Value", command.Name);
				formBuilder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
				{
					command.Name = value;
				}));
				formBuilder.AddComponentParameter(39, "ValueExpression", (Expression<Func<string>>)(() => command.Name!));
				formBuilder.CloseComponent();
				formBuilder.AddMarkupContent(40, "\n\t\t\t\t");
				formBuilder.OpenComponent<HxInputTextArea>(41);
				formBuilder.AddComponentParameter(42, "Enabled", (bool?)!_isBuiltIn);
				formBuilder.AddComponentParameter(43, "InputCssClass", "create-script-dialog__description");
				formBuilder.AddComponentParameter(44, "Label", "Description");
				formBuilder.AddComponentParameter(45, "Value", command.Description);
				formBuilder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
				{
					command.Description = value;
				}));
				formBuilder.AddComponentParameter(47, "ValueExpression", (Expression<Func<string>>)(() => command.Description!));
				formBuilder.CloseComponent();
			}));
			bodyBuilder.AddComponentReferenceCapture(48, value => _editForm = (EditForm)value);
			bodyBuilder.CloseComponent();
		}));
		builder.AddComponentReferenceCapture(49, value => _dialog = (ElDialog<CreateOrUpdateScriptCommand, CreateOrUpdateScriptOutput>)value);
		builder.CloseComponent();
	}

	public async Task<ScriptListItemDto?> ShowAsync(CreateOrUpdateExperimentScriptInput? experimentScriptInput = null)
	{
		// Clears the flags left by a previous edit session.
		_isNew = true;
		_isBuiltIn = false;
		_hasExecutions = false;
		_experimentScriptInput = experimentScriptInput;
		// This must be set before OnTargetTypeChange, which reads it through
		// IsExperimentTargetSelected.
		_selectedScriptTarget = GetInitialScriptTarget(_experimentScriptInput);
		_command = new CreateOrUpdateScriptCommand()
		{
			ScriptId = Guid.NewGuid()
		};
		// The new command has no content yet, so default content is created for the selected type
		// and a target is attached.
		OnCreateTypeChange();
		OnTargetTypeChange();
		// Re-renders so the form binds to the new command and flags before the dialog opens.
		StateHasChanged();

		var dialogResult = await _dialog.ShowAsync(_command).ConfigureAwait(false);
		// The result is built from the command rather than from server output. A missing id
		// becomes Guid.Empty, a missing name becomes an empty string, and the type is derived from
		// the content class.
		return dialogResult.Successful
			? new ScriptListItemDto
			{
				Id = _command.ScriptId ?? Guid.Empty,
				Name = _command.Name ?? string.Empty,
				Target = _command.ScriptTarget,
				ScriptType = _command.Content is ComposerScriptContent ? ScriptTypeDto.Composer : ScriptTypeDto.Manual,
			}
			: null;
	}

	public async Task<CreateOrUpdateScriptOutput?> ShowAsync(Guid scriptId, CreateOrUpdateExperimentScriptInput? experimentScriptInput = null)
	{
		_isNew = false;
		_experimentScriptInput = experimentScriptInput;
		// The query goes through the error-handled connection. Its Value may be null, which is why
		// every field below is read with null-conditionals. With a null script, the command ends
		// up with null fields, the Manual type and a master-data target.
		var script = (await ErrorHandledServerConnection.QueryAsync(new GetScriptQuery { ScriptId = scriptId }).ConfigureAwait(false)).Value;

		_isBuiltIn = script?.IsBuiltin ?? false;
		_hasExecutions = script?.ExperimentScriptInfo?.HasExecutions ?? false;
		// The type radio shows Composer only for ComposerScriptContent; any other content counts
		// as Manual.
		_selectedComposerType = script?.Content is ComposerScriptContent ? ComposerTypes[0] : ComposerTypes[1];
		_selectedScriptTarget = script?.Target ?? new MasterDataScriptTarget();
		_command = new CreateOrUpdateScriptCommand
		{
			ScriptId = script?.Id,
			Name = script?.Name,
			Description = script?.Description,
			ScriptTarget = script?.Target,
			Content = script?.Content,
		};
		StateHasChanged();

		var dialogResult = await _dialog.ShowAsync(_command).ConfigureAwait(false);

		return dialogResult.Successful
			? dialogResult.Value
			: null;
	}

	private async Task OnConfirmAsync(CreateOrUpdateScriptCommand command)
	{
		// Uses the plain connection so that the result's reason can be mapped onto form fields
		// here.
		var result = await ServerConnection.ExecuteAsync(command).ConfigureAwait(false);
		// Validation is applied on every confirm, and the same reason is stored for the summary.
		_customValidation.ApplyReasonAsValidation(_editForm.Model, result.GetReasonForCompatibility());
		_reason = result.GetReasonForCompatibility();

		// On errors the dialog stays open so the user can correct the input.
		if (result.HasErrorForCompatibility())
		{
			return;
		}

		// Cleared before hiding so that a reopened dialog starts without a summary. OnHiding also
		// clears it when the dialog is dismissed.
		_reason = null;
		// Only the name and description are handed back to the edit overload's caller.
		await _dialog.HideAsync(new CreateOrUpdateScriptOutput(command.Name, command.Description)).ConfigureAwait(false);
	}

	private void OnHiding()
	{
		_reason = null;
	}

	private void OnCreateTypeChange()
	{
		// Switching type discards the command's current content and replaces it with defaults.
		if (IsComposerSelected)
		{
			// The composer default is one step numbered 10 with the shown safety limits;
			// SetDefaultRest fills in the rest of the step.
			_command.Content = new ComposerScriptContent
			{
				SafetyLimits = new ComposerSafetyLimits
				{
					MinLimitV12 = -10,
					MaxLimitV12 = 10,
					LimitMilliI = 110
				},
				Steps = new[] { new ComposerStep { StepNumber = 10 }.SetDefaultRest() }
			};
		}
		else
		{
			_command.Content = new LuaScriptContent();
		}
	}

	private void OnTargetTypeChange()
	{
		// Without experiment input there is nothing to build an experiment target from, so the
		// master-data target is used.
		if (IsExperimentTargetSelected && _experimentScriptInput is not null)
		{
			_command.ScriptTarget = GetExperimentScriptTarget(_experimentScriptInput);
		}
		else
		{
			_command.ScriptTarget = new MasterDataScriptTarget();
		}
	}

	/// <summary>
	/// For example, a null input yields a master-data target, while a given input preselects the
	/// cell-group target.
	/// </summary>
	private IScriptTarget GetInitialScriptTarget(CreateOrUpdateExperimentScriptInput? input)
	{
		return input is null
			? new MasterDataScriptTarget()
			: GetExperimentScriptTarget(input);
	}

	/// <summary>
	/// Builds a new instance on each call, copying the experiment and cell-group ids and their
	/// initial names from the input.
	/// </summary>
	private static IScriptTarget GetExperimentScriptTarget(CreateOrUpdateExperimentScriptInput input)
	{
		return new ExperimentScriptTarget
		{
			ExperimentId = input.ExperimentId,
			ExperimentInitialName = input.ExperimentInitialName,
			ExperimentCellGroupId = input.CellGroupId,
			ExperimentCellGroupInitialName = input.CellGroupInitialName,
		};
	}

	/// <summary>
	/// Result of a successful confirm, returned by the edit overload of ShowAsync.
	/// </summary>
	public record CreateOrUpdateScriptOutput(string Name, string Description);

	/// <summary>
	/// Experiment context passed to ShowAsync to allow and prefill a cell-group target.
	/// </summary>
	public record CreateOrUpdateExperimentScriptInput(Guid ExperimentId, string ExperimentInitialName, Guid CellGroupId, string CellGroupInitialName);
}
