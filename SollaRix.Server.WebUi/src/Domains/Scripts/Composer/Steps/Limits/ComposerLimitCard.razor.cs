/*
 * Renders the composer's limits card: a header, one ComposerLimitGroupEditor per limit group, and
 * a button that adds a new group. Adding or deleting a group replaces LimitGroups with a new array
 * and reports it through LimitGroupsChanged. OnParametersSet hashes the group sequence, and
 * ShouldRender allows one render after that hash changes, so updates that leave the hash unchanged
 * do not redraw the card.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits.LimitGroup;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits;

public class ComposerLimitCard : ComponentBase
{
    /// <summary>
    /// One-shot flag that Rerender sets and ShouldRender clears when it allows a render.
    /// </summary>
    private bool _shouldRender;
    /// <summary>
    /// Sequence hash of LimitGroups from the last detected change; it starts at 0.
    /// </summary>
    private int _hashCode;

    [Parameter, EditorRequired]
    public required ComposerLimitGroup[] LimitGroups { get; set; }

    [Parameter, EditorRequired]
    public required int[] AvailableSteps { get; set; }

    [Parameter, EditorRequired] 
    public required int CurrentStepNumber { get; set; }
    
    [Parameter]
    public EventCallback<ComposerLimitGroup[]> LimitGroupsChanged { get; set; }

    [CascadingParameter] 
    public ComposerState? ComposerState { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");

        builder.OpenComponent<RenderCounter>(1);
        builder.AddComponentParameter(2, "Key", "composerLimitCard");
        builder.AddComponentParameter(3, "Data1", LimitGroups);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\n\t");

        builder.OpenComponent<ComposerCardHeader>(5);
        builder.AddComponentParameter(6, "Title", "Limits");
        builder.CloseComponent();

        for (var index = 0; index < LimitGroups.Length; index++)
        {
            var group = LimitGroups[index];

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "mb-4");
            builder.OpenComponent<ComposerLimitGroupEditor>(9);
            builder.AddComponentParameter(10, "LimitGroupIndex", index);
            builder.AddComponentParameter(11, "AvailableSteps", AvailableSteps);
            // True only when exactly one group exists, so a card with a single group passes true
            // to its only editor.
            builder.AddComponentParameter(12, "IsSingleGroup", LimitGroups.Length == 1);
            // The editor reports its own index, and DeleteGroupAsync removes the group at that
            // position.
            builder.AddComponentParameter(13, "OnLimitGroupDeleted", EventCallback.Factory.Create<int>(this, (Func<int, Task>)DeleteGroupAsync));
            builder.AddComponentParameter(14, "CurrentStepNumber", CurrentStepNumber);
            builder.AddComponentParameter(15, "LimitGroup", group);
            // The callback captures this iteration's group variable and raises LimitGroupsChanged
            // with the card's whole LimitGroups array.
            builder.AddComponentParameter(16, "LimitGroupChanged", EventCallback.Factory.Create<ComposerLimitGroup>(this, (Func<ComposerLimitGroup, Task>)(async value =>
            {
                group = value;
                await LimitGroupsChanged.InvokeAsync(LimitGroups);
            })));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenComponent<ElButton>(17);
        builder.AddComponentParameter(18, "Color", ThemeColor.Primary);
        // Comparing with false keeps the button disabled both when the state is read-only and when
        // no ComposerState cascades in, because null == false is false.
        builder.AddComponentParameter(19, "Enabled", ComposerState?.IsReadonly == false);
        builder.AddComponentParameter(20, "Icon", FontAwesomeIcon.Plus);
        builder.AddComponentParameter(21, "CssClassButton", "btn--no-text p-1 ps-2 pe-2");
        builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)AddGroupAsync));
        builder.CloseComponent();

        builder.CloseElement();
    }
    
    /// <summary>
    /// Stores the new hash and sets the render flag only when the sequence hash differs from the
    /// stored one.
    /// </summary>
    private void Rerender()
    {
        if (_hashCode == LimitGroups.SafeSequenceGetHashCode())
        {
            return;
        }

        _hashCode = LimitGroups.SafeSequenceGetHashCode();
        _shouldRender = true;
    }

    /// <summary>
    /// After the first render, which ComponentBase always performs, the card redraws only when
    /// Rerender has set the flag. A StateHasChanged raised after this card's own callbacks renders
    /// nothing until new parameters arrive with a changed hash.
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

    private async Task AddGroupAsync()
    {
        // The new group starts with one limit on the step_t field and a Then part with Loops set
        // to 2.
        var limitGroups = LimitGroups
            .Append(new ComposerLimitGroup()
            {
                Limits = new ComposerLimit[1]
                {
                    new ComposerLimit()
                    {
                        FieldName = "step_t"
                    }
                },
                Then = new ComposerLimitGroupThen()
                {
                    Loops = 2
                }
            });
        LimitGroups = limitGroups.ToArray();
        await LimitGroupsChanged.InvokeAsync(LimitGroups);
    }

    private async Task DeleteGroupAsync(int limitGroupIndex)
    {
        // Keeps every group whose position differs from the index. For three groups and index 1,
        // groups 0 and 2 remain and become 0 and 1. An out-of-range index removes nothing.
        var limitGroups = LimitGroups.Where((_, i) => i != limitGroupIndex);
        LimitGroups = limitGroups.ToArray();
        await LimitGroupsChanged.InvokeAsync(LimitGroups);
    }
}
