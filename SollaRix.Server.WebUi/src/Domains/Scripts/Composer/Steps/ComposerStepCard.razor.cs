/*
 * Renders one editing panel per selected composer step, each holding a type card, a limit card, a
 * recording-criteria card and a ranges card, and lets those child cards edit that step. Each
 * selected step is looked up in Steps by reference, and its index there is used to pick validation
 * messages from the cascaded State. Every child change callback ends in StepsChangedHandler, which
 * reports the whole Steps array to the parent. Re-rendering is gated: OnParametersSet compares a
 * hash of SelectedSteps and State with the last one, and ShouldRender allows a render only after
 * that hash has changed.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Types;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps;

public class ComposerStepCard : ComponentBase
{
    [Parameter, EditorRequired]
    public required ComposerStep[] Steps { get; set; }
    [Parameter]
    public EventCallback<ComposerStep[]> StepsChanged { get; set; }
    
    [Parameter]
    public ComposerStep[] SelectedSteps { get; set; }
    
    [CascadingParameter]
    public ComposerState State { get; set; }
    
    #region Rendering

    private bool _shouldRender;
    private int _hashCode;

    /// <summary>
    /// Combines a sequence hash of SelectedSteps with State's own hash; a null State contributes a
    /// null value.
    /// </summary>
    private int NewHash => HashCode.Combine(SelectedSteps.SafeSequenceGetHashCode(), State?.GetHashCode());

    /// <summary>
    /// Sets the render flag only when the hash differs from the stored one, so repeated parameter
    /// sets with the same selection and State cause no render.
    /// </summary>
    private void Rerender()
    {
        if (_hashCode == NewHash)
        {
            return;
        }

        _hashCode = NewHash;
        _shouldRender = true;
    }
    
    /// <summary>
    /// The flag is consumed here, so one hash change allows exactly one render. For example, if the
    /// parent re-renders with the same SelectedSteps and State, the flag stays false and this
    /// returns false.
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
    
    protected override void OnParametersSet()
    {
        Rerender();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RenderCounter>(0);
        builder.AddComponentParameter(1, "Key", "composerstepCard");
        builder.AddComponentParameter(2, "Data1", (object)SelectedSteps);
        builder.AddComponentParameter(3, "Data2", (object)State);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\n");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex flex-column gap-4");

        // A null selection renders only the empty outer container.
        var selectedSteps = SelectedSteps ?? Array.Empty<ComposerStep>();
        foreach (var selectedStep in selectedSteps)
        {
            // A selected step that is not the same object as an entry of Steps is skipped, even if
            // an equal copy exists there.
            var stepIndex = ArrayExtensions.FindIndexByReference(Steps, selectedStep);
            if (stepIndex == -1)
            {
                continue;
            }

            var step = Steps[stepIndex];
            var state = State;
            // Messages are taken from State at the path "Steps" and this step's index in Steps,
            // not its position in the selection. Without a State the criteria card receives null.
            ReasonMessagesDto[] reasonMessages = state == null
                ? null
                : ComposerExtensions.GetMessagesFor(state.ReasonMessages, "Steps", stepIndex, "");

            builder.OpenElement(7, "div");
            // Keys the panel by the step object, so the diff follows steps when the selection
            // order changes, despite the reused sequence numbers.
            builder.SetKey(step);

            builder.OpenElement(8, "h5");
            builder.AddAttribute(9, "class", "text-bold");
            builder.AddContent(10, ComposerExtensions.ToStepName(step));
            builder.CloseElement();
            builder.AddMarkupContent(11, "\n\t\t\t");

            builder.OpenComponent<RenderCounter>(12);
            builder.AddComponentParameter(13, "Key", "composerstepCard-" + step.StepNumber.ToString());
            builder.AddComponentParameter(14, "Data1", (object)step);
            builder.CloseComponent();
            builder.AddMarkupContent(15, "\n\n\t\t\t");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "border rounded p-3");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex mb-3 gap-4");

            builder.OpenComponent<ComposerStepTypeCard>(20);
            builder.AddComponentParameter(21, "StepIndex", stepIndex);
            builder.AddComponentParameter(22, "Step", step);
            builder.AddComponentParameter(23, "StepChanged", EventCallback.Factory.Create<ComposerStep>(this, value =>
            {
                step = value;
                return StepsChangedHandler();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(24, "\n\t\t\t\t\t");

            builder.OpenComponent<ComposerLimitCard>(25);
            // Passes every step number in Steps, including the current step's, so the limit card
            // can offer them.
            builder.AddComponentParameter(26, "AvailableSteps", Steps.Select(s => s.StepNumber).ToArray());
            builder.AddComponentParameter(27, "CurrentStepNumber", step.StepNumber);
            builder.AddComponentParameter(28, "LimitGroups", step.Limits);
            builder.AddComponentParameter(29, "LimitGroupsChanged", EventCallback.Factory.Create<ComposerLimitGroup[]>(this, value =>
            {
                // Limit and criteria edits are written into the step object itself, which is the
                // same instance held in Steps, before the parent is notified.
                step.Limits = value;
                return StepsChangedHandler();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(30, "\n\n\t\t\t\t");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "d-flex flex-column gap-3");

            builder.OpenComponent<RecordingCriteriaCard>(33);
            builder.AddComponentParameter(34, "ReasonMessages", reasonMessages);
            builder.AddComponentParameter(35, "RecordingCriteria", step.StepRecordingCriteria);
            builder.AddComponentParameter(36, "RecordingCriteriaChanged", EventCallback.Factory.Create<ComposerStepRecordingCriteria>(this, value =>
            {
                step.StepRecordingCriteria = value;
                return StepsChangedHandler();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(37, "\n\t\t\t\t\t");

            builder.OpenComponent<ComposerRangesCard>(38);
            builder.AddComponentParameter(39, "ComposerStep", step);
            builder.AddComponentParameter(40, "ComposerStepChanged", EventCallback.Factory.Create<ComposerStep>(this, StepsChangedHandler));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    #endregion
    
    /// <summary>
    /// Sends the same Steps array reference back to the parent, carrying the in-place edits to its
    /// elements.
    /// </summary>
    private Func<Task> StepsChangedHandler => async () =>
    {
        await StepsChanged.InvokeAsync(Steps);
    };
}
