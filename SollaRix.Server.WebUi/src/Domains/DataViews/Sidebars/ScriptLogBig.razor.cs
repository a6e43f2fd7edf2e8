/*
 * Shows the log of the script execution behind the selected slot of a single-cell data view and
 * keeps that execution current through a server subscription. The selected slot is kept across
 * parameter updates. A new subscription is made only when the selected execution id changes, and
 * the previously loaded execution is cleared at that point. Pushed results are stored and trigger
 * a re-render, and ScriptLog receives both the id and the latest loaded execution. Dispose ends
 * the subscription.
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
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Logs;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars;

public class ScriptLogBig : ComponentBase, IDisposable
{
    [Inject]
    private IMappedServerConnection MappedServerConnection { get; set; } = default!;

    [Inject]
    private ILogger<ScriptLogBig> Logger { get; set; } = default!;

    [Parameter]
    public required DataViewDto DataView { get; set; }

    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    [Parameter]
    public Guid? FocusOnScriptExecutionOrSlotId { get; set; }

    private IDisposable? _queryDisposable;
    private ResolvedDataViewSlotDto? _selectedSlot;
    private ScriptExecutionDto? _loadedScriptExecution;

    private Guid? _lastScriptExecutionId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (DataView is not { Type: DataViewTypeDto.SingleCell })
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex-grow-1 d-flex flex-column");

        // ScriptLog is rendered as soon as a slot is selected, so it can receive the id with a
        // null execution until the first result arrives.
        if (_selectedSlot?.ScriptExecution is not null)
        {
            builder.OpenComponent<ScriptLog>(2);
            builder.AddComponentParameter(3, "ScriptExecutionId", _selectedSlot.ScriptExecution.Id);
            builder.AddComponentParameter(4, "ScriptExecution", _loadedScriptExecution);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    protected override Task OnParametersSetAsync()
    {
        // Because _selectedSlot is not cleared here, these focus lookups only run while nothing is
        // selected; once a slot is chosen, it stays selected across later updates.
        _selectedSlot ??= DataView?.ResolvedSlots.FirstOrDefault(i => i.SlotId == FocusOnScriptExecutionOrSlotId);
        _selectedSlot ??= DataView?.ResolvedSlots.FirstOrDefault(i => i.ScriptExecution.Id == FocusOnScriptExecutionOrSlotId);
        _selectedSlot ??= DataView?.ResolvedSlots.FirstOrDefault(i => _selectedSlot?.SlotId == i.SlotId);
        _selectedSlot ??= DataView?.ResolvedSlots.FirstOrDefault();
        // Re-resolves the kept slot against the current DataView so fresh data is used. If the
        // slot id is gone, this yields null and the next update falls back to the focus lookups.
        _selectedSlot = DataView?.ResolvedSlots.FirstOrDefault(i => i.SlotId == _selectedSlot?.SlotId);

        if (_lastScriptExecutionId != _selectedSlot?.ScriptExecution.Id)
        {
            // Clearing the old result keeps ScriptLog from pairing the new execution id with the
            // previous execution's data.
            _loadedScriptExecution = null;
            StartPullScriptExecutionState();
            _lastScriptExecutionId = _selectedSlot?.ScriptExecution.Id;
        }

        return base.OnParametersSetAsync();
    }

    private void StartPullScriptExecutionState()
    {
        // Disposed before the null check so that losing the selection also stops the old
        // subscription.
        _queryDisposable?.Dispose();

        if (_selectedSlot is null)
        {
            return;
        }

        var scriptExecutionQuery = new GetScriptExecutionQuery()
        {
            ScriptExecutionId = _selectedSlot.ScriptExecution.Id
        };

        _queryDisposable = MappedServerConnection.Subscribe(scriptExecutionQuery)
            .SubscribeResult(i =>
            {
                // The latest pushed execution replaces the stored one, and StateHasChanged
                // re-renders ScriptLog with it.
                _loadedScriptExecution = i.Item;
                StateHasChanged();
            }, Logger, "subscribe to script execution for data view sidebar");
    }

    public void Dispose()
    {
        _queryDisposable?.Dispose();
    }
}
