/*
 * Drives a modal form that sets or clears the start temperature of a group of experiment scripts.
 * OpenAsync stores the scripts, builds a command prefilled from them and shows the dialog.
 * Toggling the temperature flag rebuilds or removes the command's Start part. Confirming sends the
 * command to the server and turns the returned reason into validation messages. OpenAsync must run
 * first, because the other handlers use the command and scripts it stores.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Scripts;

public partial class SetScriptTemperatureDialog
{
    private Shared.Modals.ElFormDialog<SetExperimentScriptStartTemperatureCommand> _dialog = null!;

    [Parameter]
    public Guid? ChamberControlScriptId { get; set; }

    public bool HasTemperature { get; set; }

    [Inject]
    private IServerConnection ServerConnection { get; set; } = null!;

    private SetExperimentScriptStartTemperatureCommand _command = null!;
    private ICollection<ExperimentScriptDto> _script = null!;

    public async Task OpenAsync(Guid experimentId, Guid experimentGroupId, ICollection<ExperimentScriptDto> script)
    {
        _script = script;
        _command = CreateDefaultCommand(experimentId, experimentGroupId);
        // CreateDefaultCommand always fills Start, so the flag starts out true.
        HasTemperature = _command.Start != null;
        // Re-renders so the component reflects the new command and flag before the dialog is
        // shown.
        StateHasChanged();
        await _dialog.ShowFormDialogAsync(_command).ConfigureAwait(false);
    }

    private SetExperimentScriptStartTemperatureCommand CreateDefaultCommand(Guid experimentId,
                                                                            Guid experimentGroupId)
    {
        return new SetExperimentScriptStartTemperatureCommand
               {
                   ExperimentId = experimentId,
                   ExperimentCellGroupId = experimentGroupId,
                   ExperimentScriptIds = _script.Select(i => i.Id).ToArray(),
                   Start = CreateDefaultStartTemperature()
               };
    }

    private SetExperimentScriptStartTemperature CreateDefaultStartTemperature()
    {
        // Both values come from the first script that has a non-null StartTemperature, and fall
        // back to 25 and 0 when no script has one. For example, scripts whose values are null and
        // then {30, 10} give 30 and 10 minutes.
        return new SetExperimentScriptStartTemperature
               {
                   Temperature = _script.Select(i => i.ScriptTarget.StartTemperature)
                                        .Where(i => i != null)
                                        .FirstOrDefault()?.Temperature
                              ?? 25,
                   WaitInMinutes = _script.Select(i => i.ScriptTarget.StartTemperature)
                                          .Where(i => i != null)
                                          .FirstOrDefault()?.WaitInMinutes
                                ?? 0
               };
    }

    private async Task OnConfirmClickAsync(SetExperimentScriptStartTemperatureCommand c)
    {
        // Removes errors from an earlier attempt so only this execution's reason is shown.
        _dialog.ClearValidationErrors();
        var reason = await ServerConnection.ExecuteAsync(c).ConfigureAwait(false);
        await _dialog.ApplyReasonAsValidationAndHideAsync(reason.GetReasonForCompatibility()).ConfigureAwait(false);
    }

    private void OnChangedHasTemperature()
    {
        // Turning the flag back on restores the script-derived defaults and drops earlier edits;
        // turning it off sends a null Start.
        _command.Start = HasTemperature ? CreateDefaultStartTemperature() : null;
    }
}
