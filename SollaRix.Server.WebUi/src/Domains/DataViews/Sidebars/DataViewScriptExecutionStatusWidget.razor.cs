/*
 * Shows the live status of the script execution behind one slot of a single-cell data view.
 * OnParametersSetAsync picks a slot on every parameter update. Only when that slot's script
 * execution id differs from the previous one does StartPullScriptExecutionState replace the server
 * subscription. Each pushed result is stored in _loadedScriptExecution and triggers a re-render,
 * and BuildRenderTree shows ScriptExecutionStatus once a result has arrived. Dispose ends the
 * current subscription.
 */
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Utils;
using SollaRix.Server.WebUi.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars;

public class DataViewScriptExecutionStatusWidget : ComponentBase, IDisposable
{
    [Inject]
    private IMappedServerConnection MappedServerConnection { get; set; } = default!;

    [Inject]
    private ILogger<DataViewScriptExecutionStatusWidget> Logger { get; set; } = default!;

    [Parameter]
    public required DataViewDto DataView { get; set; }

    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    [Parameter]
    public Guid? FocusOnScriptExecutionOrSlotId { get; set; }

    [Parameter]
    public RenderFragment? AdditionalButtons { get; set; }

    private IDisposable? _queryDisposable;
    private ResolvedDataViewSlotDto? _selectedSlot;
    private ScriptExecutionDto? _loadedScriptExecution;

    /// <summary>
    /// Starts as null, so a first parameter set with no selectable slot starts no subscription
    /// because both ids are null.
    /// </summary>
    private Guid? _lastScriptExecutionId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Views of other types, and a null DataView, render nothing at all.
        if (DataView is not { Type: DataViewTypeDto.SingleCell })
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", CssClass);
        builder.AddAttribute(2, "style");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class");

        if (_loadedScriptExecution is not null)
        {
            builder.OpenComponent<ScriptExecutionStatus>(5);
            builder.AddComponentParameter(6, "ScriptExecution", _loadedScriptExecution);
            builder.AddComponentParameter(7, "AdditionalButtons", AdditionalButtons);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override Task OnParametersSetAsync()
    {
        _selectedSlot = null;
        // The focus id is tried first as a slot id and then as an execution id; e.g. if it equals
        // slot B's execution id and matches no slot id, the second lookup picks B, and with no
        // match at all the first slot is used.
        _selectedSlot ??= DataView?.ResolvedSlots.FirstOrDefault(i => i.SlotId == FocusOnScriptExecutionOrSlotId);
        _selectedSlot ??= DataView?.ResolvedSlots.FirstOrDefault(i => i.ScriptExecution.Id == FocusOnScriptExecutionOrSlotId);
        _selectedSlot ??= DataView?.ResolvedSlots.FirstOrDefault(i => _selectedSlot?.SlotId == i.SlotId);
        _selectedSlot ??= DataView?.ResolvedSlots.FirstOrDefault();
        // Leaves _selectedSlot null when the view has no slots.
        _selectedSlot = DataView?.ResolvedSlots.FirstOrDefault(i => i.SlotId == _selectedSlot?.SlotId);

        // Comparing nullable ids also catches the change to "no slot", which disposes the old
        // subscription and resets the stored id to null.
        if (_lastScriptExecutionId != _selectedSlot?.ScriptExecution.Id)
        {
            StartPullScriptExecutionState();
            _lastScriptExecutionId = _selectedSlot?.ScriptExecution.Id;
        }

        return base.OnParametersSetAsync();
    }

    private void StartPullScriptExecutionState()
    {
        // The previous subscription is released before the null check, so deselecting a slot
        // leaves no subscription running.
        _queryDisposable?.Dispose();

        if (_selectedSlot is null)
        {
            return;
        }

        var scriptExecutionQuery = new GetScriptExecutionQuery()
        {
            ScriptExecutionId = _selectedSlot.ScriptExecution.Id
        };

        // Results arrive through the subscription callback. The logger and the description text
        // are handed to SubscribeResult along with it.
        _queryDisposable = MappedServerConnection.Subscribe(scriptExecutionQuery)
            .SubscribeResult(i =>
            {
                _loadedScriptExecution = i.Item;
                StateHasChanged();
            }, Logger, "subscribe to script execution for data view sidebar");
    }

    public void Dispose()
    {
        _queryDisposable?.Dispose();
    }
}
