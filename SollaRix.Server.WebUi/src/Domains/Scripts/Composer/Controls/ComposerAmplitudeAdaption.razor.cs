/*
 * Renders a selector for how the GEIS step adapts its amplitude and, unless the choice is Off, a
 * millivolt field next to it. Both edits write straight into the shared GEISConfiguration object
 * and then await StepTypeConfigurationChangedHandler to tell the parent. The options offered
 * depend on the current count: one current allows every enum value, two allows Off or OnRealPart,
 * and three allows Off or OnImaginaryPart. OnParametersSet replaces a stored selection that the
 * count does not allow. Every read or write of the selection passes through OnSelectionChanged,
 * which decides whether the millivolt field is shown.
 */
namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

public class ComposerAmplitudeAdaption : ComponentBase
{
    /// <summary>
    /// Whether the millivolt field is rendered; OnSelectionChanged sets it again each time the
    /// selection is read or written.
    /// </summary>
    private bool _valueVisible;

    [Parameter, EditorRequired] public required StepTypeGEISConfiguration GEISConfiguration { get; set; }

    [Parameter, EditorRequired] public required Func<Task> StepTypeConfigurationChangedHandler { get; set; }

    [Parameter] public ReasonMessagesDto[] ReasonMessages { get; set; }

    [Parameter] public string CssClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-wrap gap-2 " + this.CssClass);

        builder.OpenComponent<ComposerSelectField<AmplitudeAdaptionSelection, AmplitudeAdaptionSelection>>(2);
        builder.AddComponentParameter(3, "Data", (IEnumerable<AmplitudeAdaptionSelection>)this.GetAmplitudeAdaptionSelection());
        builder.AddComponentParameter(
            4,
            "TextSelector",
            new Func<AmplitudeAdaptionSelection, string>(selection => selection.ToDescriptionString()));
        builder.AddComponentParameter(5, "Label", "Amplitude adaption");
        // Reading this property runs OnSelectionChanged, which sets _valueVisible, so it must stay
        // before the check below or the millivolt field would follow the previous selection.
        builder.AddComponentParameter(6, "Value", this.AmplitudeAdaptionSelectionInternal);
        builder.AddComponentParameter(
            7,
            "ValueChanged",
            EventCallback.Factory.Create<AmplitudeAdaptionSelection>(
                this,
                async value =>
                    {
                        // The setter updates visibility and the configuration before the parent is
                        // notified, so the parent already sees the new selection and any reset
                        // millivolt value.
                        this.AmplitudeAdaptionSelectionInternal = value;
                        await this.StepTypeConfigurationChangedHandler();
                    }));
        builder.CloseComponent();

        if (_valueVisible)
        {
            builder.OpenComponent<ComposerDoubleField>(8);
            builder.AddComponentParameter(9, "ReasonMessages", this.ReasonMessages);
            builder.AddComponentParameter(10, "ValidationPropertyName", "AmplitudeAdaptionMilliVolt");
            builder.AddComponentParameter(11, "Unit", "mV");
            builder.AddComponentParameter(12, "DoubleValue", this.GEISConfiguration.AmplitudeAdaptionMilliVolt);
            builder.AddComponentParameter(
                13,
                "DoubleValueChanged",
                EventCallback.Factory.Create<double>(
                    this,
                    async value =>
                        {
                            this.GEISConfiguration.AmplitudeAdaptionMilliVolt = value;
                            await this.StepTypeConfigurationChangedHandler();
                        }));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    protected override void OnParametersSet()
    {
        // Example: with two currents and a stored OnImaginaryPart, the allowed set is Off and
        // OnRealPart, so the switch picks OnRealPart and the field stays visible; this change goes
        // through the setter but does not call StepTypeConfigurationChangedHandler.
        if (!GetAmplitudeAdaptionSelection().Contains(this.GEISConfiguration.AmplitudeAdaptionSelection))
        {
            switch (GEISConfiguration.Current.CurrentSelection)
            {
                case CurrentSelection.OneCurrent:
                    this.AmplitudeAdaptionSelectionInternal = AmplitudeAdaptionSelection.Normal;
                    break;
                case CurrentSelection.TwoCurrent:
                    this.AmplitudeAdaptionSelectionInternal = AmplitudeAdaptionSelection.OnRealPart;
                    break;
                case CurrentSelection.ThreeCurrent:
                    this.AmplitudeAdaptionSelectionInternal = AmplitudeAdaptionSelection.OnImaginaryPart;
                    break;
                default:
                    this.AmplitudeAdaptionSelectionInternal = AmplitudeAdaptionSelection.Off;
                    break;
            }
        }
    }

    /// <summary>
    /// Both accessors call OnSelectionChanged, so even a read can reset AmplitudeAdaptionMilliVolt
    /// to 10 when the selection is Off.
    /// </summary>
    private AmplitudeAdaptionSelection AmplitudeAdaptionSelectionInternal
    {
        get
        {
            this.OnSelectionChanged(this.GEISConfiguration.AmplitudeAdaptionSelection);
            return GEISConfiguration.AmplitudeAdaptionSelection;
        }
        set
        {
            this.OnSelectionChanged(value);
            GEISConfiguration.AmplitudeAdaptionSelection = value;
        }
    }

    /// <summary>
    /// Builds a new array on each call; a CurrentSelection other than the three handled values
    /// throws, and that exception also escapes OnParametersSet.
    /// </summary>
    private AmplitudeAdaptionSelection[] GetAmplitudeAdaptionSelection()
    {
        return GEISConfiguration.Current.CurrentSelection switch
        {
            CurrentSelection.OneCurrent => (AmplitudeAdaptionSelection[])Enum.GetValues(typeof(AmplitudeAdaptionSelection)),
            CurrentSelection.TwoCurrent => new[] { AmplitudeAdaptionSelection.Off, AmplitudeAdaptionSelection.OnRealPart },
            CurrentSelection.ThreeCurrent => new[] { AmplitudeAdaptionSelection.Off, AmplitudeAdaptionSelection.OnImaginaryPart },
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Off hides the field and forces AmplitudeAdaptionMilliVolt to 10; any other selection shows
    /// the field and keeps its value.
    /// </summary>
    private void OnSelectionChanged(AmplitudeAdaptionSelection adaptionSelection)
    {
        _valueVisible = true;
        if (adaptionSelection == AmplitudeAdaptionSelection.Off)
        {
            _valueVisible = false;
            this.GEISConfiguration.AmplitudeAdaptionMilliVolt = 10;
        }
    }
}
