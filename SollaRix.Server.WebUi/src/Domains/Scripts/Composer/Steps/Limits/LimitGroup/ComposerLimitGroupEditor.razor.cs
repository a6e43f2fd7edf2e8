/*
 * Edits one limit group by adding or removing its limits and then passing the same group object
 * back through LimitGroupChanged. Removing the first limit instead asks the parent to drop the
 * whole group, via OnLimitGroupDeleted with LimitGroupIndex. Rendering is gated: OnParametersSet
 * runs Rerender, which sets a one-shot flag that ShouldRender consumes.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits.LimitGroup;

public partial class ComposerLimitGroupEditor
{
    private bool _shouldRender;
    private int _hashCode;

    [Parameter, EditorRequired]
    public required ComposerLimitGroup LimitGroup { get; set; }

    [Parameter, EditorRequired]
    public required int[] AvailableSteps { get; set; }

    [Parameter, EditorRequired]
    public required int LimitGroupIndex { get; set; }

    [Parameter, EditorRequired]
    public required int CurrentStepNumber { get; set; }

    [Parameter, EditorRequired]
    public required EventCallback<int> OnLimitGroupDeleted { get; set; }

    [Parameter]
    public bool IsSingleGroup { get; set; }

    [Parameter]
    public EventCallback<ComposerLimitGroup> LimitGroupChanged { get; set; }

    [CascadingParameter]
    public ComposerState? ComposerState { get; set; }

    private int NewHash => HashCode.Combine(
        LimitGroup.GetHashCode(),
        IsSingleGroup);

    /// <summary>
    /// Sets the render flag only when the combined hash of the group and IsSingleGroup differs from
    /// the stored value, so a parameter set with an unchanged group skips a render.
    /// </summary>
    private void Rerender()
    {
        if (_hashCode == NewHash)
        {
            return;
        }

        _hashCode = LimitGroup.GetHashCode();
        _shouldRender = true;
    }

    /// <summary>
    /// Returns true at most once per flag set, so a state change that comes without a new parameter
    /// set does not redraw.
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

    protected override void OnParametersSet() => Rerender();

    /// <summary>
    /// Index may run from 0 to the current count, or List.Insert throws; with limits [A, B] and
    /// index 1 the result is [A, new, B], and the new limit uses the step_t field.
    /// </summary>
    private async Task AddLimitAsync(int index)
    {
        List<ComposerLimit> list = LimitGroup.Limits.ToList();
        list.Insert(index, new()
        {
            FieldName = "step_t"
        });

        LimitGroup.Limits = list.ToArray();

        await LimitGroupChanged.InvokeAsync(LimitGroup);
    }

    private async Task RemoveLimitAsync(int index, bool isFirst)
    {
        // The first limit stands for the group itself, so its removal leaves Limits untouched and
        // lets the parent delete the group.
        if (isFirst)
        {
            await OnLimitGroupDeleted.InvokeAsync(LimitGroupIndex);
            return;
        }

        // Keeps every position except index, so [A, B, C] with index 1 becomes [A, C]; an index
        // outside the array removes nothing.
        LimitGroup.Limits = LimitGroup.Limits
            .Where((_, i) => i != index)
            .ToArray();
        await LimitGroupChanged.InvokeAsync(LimitGroup);
    }
}
