/*
 * Lets a user change a temperature controller's setpoint through a form dialog. A caller runs
 * OpenAsync, which asks the server for the controller's control script. It then builds a view
 * model from the controller, the script and the current setpoint, and shows the dialog held in
 * _dialog. The form shows a numeric input and a hint with the script's temperature ranges.
 * Confirming sends a set-setpoint command and passes the result's reason to the dialog's
 * ApplyReasonAsValidationAndHideAsync.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.WebUi.Shared.Controls.Inputs;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Domains.Chambers;

public class SetTemperatureControllerTemperatureDialog : ComponentBase
{
	/// <summary>
	/// Assigned by the reference capture in BuildRenderTree, so OpenAsync and OnConfirmAsync need
	/// the component to have rendered at least once; before that this is null.
	/// </summary>
	private ElFormDialog<SetChamberTemperatureViewModel> _dialog = null!;

	[Inject]
	private IErrorService ErrorService { get; set; } = null!;

	[Inject]
	private IServerConnection ServerConnection { get; set; } = null!;

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenComponent<ElFormDialog<SetChamberTemperatureViewModel>>( 0 );
		builder.AddComponentParameter( 1, "Title", "Set New Setpoint Temperature" );
		// Passed as a function of the model rather than a fixed bool, so the check runs against
		// whatever model the dialog holds when it evaluates it.
		builder.AddComponentParameter( 2, "ConfirmDisabled", new Func<SetChamberTemperatureViewModel, bool>( model => !CanConfirm( model ) ) );
		builder.AddComponentParameter( 3, "OnConfirmClick", EventCallback.Factory.Create( this, new Func<SetChamberTemperatureViewModel, Task>( OnConfirmAsync ) ) );
		builder.AddAttribute( 4, "ContentTemplate", new RenderFragment<ElFormDialog<SetChamberTemperatureViewModel>.ElEditFormContext>( context => content => BuildContent( content, context ) ) );
		builder.AddComponentReferenceCapture( 32, component => _dialog = (ElFormDialog<SetChamberTemperatureViewModel>)component );
		builder.CloseComponent();
	}

	private void BuildContent( RenderTreeBuilder builder, ElFormDialog<SetChamberTemperatureViewModel>.ElEditFormContext context )
	{
		// The input is editable only in Edit mode; any other form mode renders it disabled.
		bool? enabled = context.Mode == ElEditFormMode.Edit;

		builder.OpenElement( 5, "div" );
		builder.OpenComponent<ElInputDouble>( 6 );
		builder.AddComponentParameter( 7, "Label", "New Setpoint" );
		builder.AddComponentParameter( 8, "Enabled", enabled );
		builder.AddComponentParameter( 9, "CssClass", "w-input-10" );
		builder.AddComponentParameter( 10, "DoubleValue", context.Model.Temperature );
		// Writes the typed value back into the shared view model, then requests a re-render so the
		// edited temperature flows back in as DoubleValue.
		builder.AddComponentParameter( 11, "DoubleValueChanged", EventCallback.Factory.Create<double>( this, value =>
		{
			context.Model.Temperature = value;
			StateHasChanged();
		} ) );
		builder.AddAttribute( 12, "InputGroupEndTemplate", new RenderFragment( postfix =>
		{
			postfix.OpenComponent<ElInputGroupTextPostfix>( 13 );
			postfix.AddComponentParameter( 14, "Text", "°C" );
			postfix.CloseComponent();
		} ) );
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenElement( 16, "div" );
		builder.OpenComponent<ElHint>( 17 );
		builder.AddAttribute( 18, "ChildContent", new RenderFragment( hint => BuildScriptHint( hint, context.Model.Script ) ) );
		builder.CloseComponent();
		builder.CloseElement();
	}

	private static void BuildScriptHint( RenderTreeBuilder builder, TemperatureControlScriptDto script )
	{
		var settings = script.Settings;

		builder.OpenElement( 19, "div" );
		builder.AddContent( 20, "Script: " );
		builder.AddContent( 21, script.Name );
		builder.CloseElement();

		// The nominal row appears only if at least one specified bound exists. A missing bound
		// falls back to the operational limit: with no specified minimum and a specified maximum
		// of 80, it reads MinTemperature - 80.
		if( settings.MinSpecifiedTemperature.HasValue || settings.MaxSpecifiedTemperature.HasValue )
		{
			builder.OpenElement( 22, "div" );
			builder.AddContent( 23, "Manufacturer-Specified/Nominal Range: " );
			builder.AddContent( 24, ( settings.MinSpecifiedTemperature ?? settings.MinTemperature ).ToTemperatureString() );
			builder.AddContent( 25, " - " );
			builder.AddContent( 26, ( settings.MaxSpecifiedTemperature ?? settings.MaxTemperature ).ToTemperatureString() );
			builder.CloseElement();
		}

		builder.OpenElement( 27, "div" );
		builder.AddContent( 28, "Operational Range: " );
		builder.AddContent( 29, settings.MinTemperature.ToTemperatureString() );
		builder.AddContent( 30, " - " );
		builder.AddContent( 31, settings.MaxTemperature.ToTemperatureString() );
		builder.CloseElement();
	}

	public async Task OpenAsync( RuntimeTemperatureControllerDto item )
	{
		var getScriptResult = await ServerConnection
			.QueryAsync( new GetTemperatureControllerScriptForTemperatureController()
			{
				TemperatureControllerId = item.Id
			} )
			.ConfigureAwait( false );

		// On a failed query the error is logged and the dialog is never shown.
		if( getScriptResult.ErrorReason is not null )
		{
			ErrorService.LogResultIfError( getScriptResult );
			return;
		}

		var script = getScriptResult.Value;

		// A controller without a setpoint starts the input at 25.
		var viewModel = new SetChamberTemperatureViewModel( item, script, item.SetPoint?.Temperature ?? 25 );

		await _dialog
			.ShowFormDialogAsync( viewModel )
			.ConfigureAwait( false );
	}

	private async Task OnConfirmAsync( SetChamberTemperatureViewModel viewModel )
	{
		// Drops errors left over from an earlier confirm attempt before the new command is sent.
		_dialog.ClearValidationErrors();

		var command = new TemperatureControllerSetTemperatureSetPointCommand()
		{
			TemperatureControllerId = viewModel.TemperatureController.Id,
			SetPointTemperature = viewModel.Temperature,
			WaitInMinutes = 0,
		};

		var result = await ServerConnection
			.ExecuteAsync( command )
			.ConfigureAwait( false );

		await _dialog
			.ApplyReasonAsValidationAndHideAsync( result.GetReasonForCompatibility() )
			.ConfigureAwait( false );
	}


	private static bool CanConfirm( SetChamberTemperatureViewModel viewModel )
	{
		var temperature = viewModel.Temperature;
		// Only temperatures strictly between -1000 and 5000 enable confirm, so both endpoints are
		// rejected. The script ranges shown in the hint are not checked here.
		return ( ( ( temperature > -1000 ) && ( temperature < 5000 ) ) );
	}

	/// <summary>
	/// The positional Temperature is re-declared as a settable property initialised from the
	/// constructor argument. This lets the input mutate it while the controller and script stay
	/// init-only.
	/// </summary>
	public record SetChamberTemperatureViewModel( RuntimeTemperatureControllerDto TemperatureController, TemperatureControlScriptDto Script, double Temperature )
	{
		public double Temperature { get; set; } = Temperature;
	}
}
