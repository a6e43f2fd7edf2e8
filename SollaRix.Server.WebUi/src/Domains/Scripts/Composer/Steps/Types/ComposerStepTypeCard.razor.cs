/*
 * Renders the step-type card for one composer step: a select listing six step types, a connection
 * matrix, and the editor for the step's type configuration. All three appear only when the step
 * has a configuration. Choosing a type clears the step's validation, applies that type's defaults
 * to the step and rebuilds the matrix options before StepChanged is raised. Configuration edits
 * also rebuild the matrix and raise StepChanged. OnParametersSet refreshes the reason messages and
 * matrix options, then Rerender compares a hash of the step and the cascading state so that
 * ShouldRender allows one render per change.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using SollaRix.Server.WebUi.Shared.ScriptExecutions.ConnectionMatrices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Types;

public class ComposerStepTypeCard : ComponentBase
{
    /// <summary>
    /// Matrix options, rebuilt from a configuration on every parameter set and on every type or
    /// configuration change.
    /// </summary>
    private ConnectionMatrixViewModelOptions? _connectionMatrixViewModelOptions;
    /// <summary>
    /// Reason messages for this step, looked up by step index; null when no ComposerState cascades
    /// in.
    /// </summary>
    private SollaRix.Server.Utils.Common.Reasons.Dtos.ReasonMessagesDto[]? _indexedReasonMessages;
    private bool _shouldRender;
    private int _hashCode;

    /// <summary>
    /// Options for the type select, built once per instance; the select receives them in this
    /// order.
    /// </summary>
    private readonly List<StepTypeDescriptor> _stepTypes;

    [Parameter, EditorRequired]
    public required ComposerStep Step { get; set; }

    [Parameter, EditorRequired] 
    public required int StepIndex { get; set; }
    
    [Parameter]
    public EventCallback<ComposerStep> StepChanged { get; set; }

    [CascadingParameter] 
    public ComposerState? State { get; set; }

    public ComposerStepTypeCard()
    {
        // Each descriptor pairs a label with the configuration type that both the selected-value
        // lookup and SetDefaultStepConfiguration match against.
        _stepTypes = new()
        {
            new StepTypeDescriptor()
            {
                DisplayName = "Rest",
                StepType = typeof(StepTypeRestConfiguration)
            },
            new StepTypeDescriptor()
            {
                DisplayName = "Constant Voltage",
                StepType = typeof(StepTypeConstantVoltageConfiguration)
            },
            new StepTypeDescriptor()
            {
                DisplayName = "Constant Current",
                StepType = typeof(StepTypeConstantCurrentConfiguration)
            },
            new StepTypeDescriptor()
            {
                DisplayName = "GEIS",
                StepType = typeof(StepTypeGEISConfiguration)
            },
            new StepTypeDescriptor()
            {
                DisplayName = "PEIS",
                StepType = typeof(StepTypePEISConfiguration)
            },
            new StepTypeDescriptor()
            {
                DisplayName = "Voltage Scan",
                StepType = typeof(StepTypeVoltageScanConfiguration)
            }
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");

        builder.OpenComponent<RenderCounter>(1);
        // The key carries the step number, so each step's card is counted under its own key.
        builder.AddComponentParameter(2, "Key", $"composerSteptypeCard-{Step.StepNumber}");
        builder.AddComponentParameter(3, "Data1", Step);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\n\t");

        builder.OpenComponent<ComposerCardHeader>(5);
        builder.AddComponentParameter(6, "Title", "Step Type");
        builder.CloseComponent();

        if (Step.TypeConfiguration is not null)
        {
            // Matches on the runtime type of the configuration. A type with no descriptor yields
            // null, which is passed on as the select's Value.
            var selectedDescriptor = _stepTypes.FirstOrDefault(descriptor => descriptor.StepType == Step.TypeConfiguration?.GetType());

            builder.OpenComponent<ComposerSelectField<StepTypeDescriptor, StepTypeDescriptor>>(7);
            builder.AddComponentParameter(8, "Data", (IEnumerable<StepTypeDescriptor>)_stepTypes);
            builder.AddComponentParameter(9, "InputCssClass", "min-w-input-10");
            builder.AddComponentParameter(10, "TextSelector", (Func<StepTypeDescriptor, string>)(descriptor => descriptor.DisplayName));
            builder.AddComponentParameter(11, "Value", selectedDescriptor);
            builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<StepTypeDescriptor>(this, (Func<StepTypeDescriptor, Task>)OnStepTypeChangedAsync));
            builder.CloseComponent();

            builder.OpenComponent<ConnectionMatrix>(13);
            builder.AddComponentParameter(14, "Connection", _connectionMatrixViewModelOptions);
            builder.CloseComponent();

            builder.OpenComponent<ComposerStepConfiguration>(15);
            builder.AddComponentParameter(16, "StepTypeConfiguration", Step.TypeConfiguration);
            builder.AddComponentParameter(17, "StepTypeConfigurationChanged", EventCallback.Factory.Create<IStepTypeConfiguration>(this, (Func<IStepTypeConfiguration, Task>)OnStepTypeConfigurationChangedAsync));
            builder.AddComponentParameter(18, "ReasonMessages", _indexedReasonMessages);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Combines the step's and the state's hash codes; with no state the second argument is null,
    /// which HashCode.Combine accepts.
    /// </summary>
    private int NewHashCode => HashCode.Combine(Step.GetHashCode(), State?.GetHashCode());

    /// <summary>
    /// Evaluates NewHashCode once to compare and again to store it, and sets the render flag only
    /// when the value differs from the last stored one.
    /// </summary>
    private void Rerender()
    {
        if (_hashCode == NewHashCode)
        {
            return;
        }

        _hashCode = NewHashCode;
        _shouldRender = true;
    }

    /// <summary>
    /// Allows one render per set flag, so after the first render the card redraws only when
    /// Rerender saw a changed hash.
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

    /// <summary>
    /// Messages and matrix options are refreshed before the hash check, so they are current
    /// whenever the following render is allowed.
    /// </summary>
    protected override void OnParametersSet()
    {
        _indexedReasonMessages = State?.ReasonMessages.GetMessagesFor("Steps", StepIndex);
        SetConnectionMatrix(Step.TypeConfiguration);
        Rerender();
    }

    private async Task OnStepTypeChangedAsync(StepTypeDescriptor selectedDescriptor)
    {
        // A null selection is ignored and the step is left as it was.
        if (selectedDescriptor is null)
        {
            return;
        }

        // Validation for this step index is cleared first. The matching SetDefault call then runs
        // on Step, and only afterwards is the matrix rebuilt from Step.TypeConfiguration, so the
        // matrix reflects the defaults just applied.
        State?.ClearValidation(StepIndex);
        SetDefaultStepConfiguration(Step, selectedDescriptor.StepType);
        SetConnectionMatrix(Step.TypeConfiguration);
        await StepChanged.InvokeAsync(Step);
    }

    private async Task OnStepTypeConfigurationChangedAsync(IStepTypeConfiguration configuration)
    {
        // The matrix is built from the configuration the child reports, and StepChanged then
        // carries the same Step instance.
        SetConnectionMatrix(configuration);
        await StepChanged.InvokeAsync(Step);
    }

    private void SetConnectionMatrix(IStepTypeConfiguration? configuration)
    {
        _connectionMatrixViewModelOptions = configuration.FromIStepTypeConfiguration();
    }

    /// <summary>
    /// Maps a configuration type to its SetDefault call on the step. A null type, or one with no
    /// branch such as the descriptor's default IStepTypeConfiguration, leaves the step untouched.
    /// </summary>
    private void SetDefaultStepConfiguration(ComposerStep step, Type configType)
    {
        if (configType is null)
        {
            return;
        }

        if (configType == typeof(StepTypeConstantCurrentConfiguration))
        {
            step.SetDefaultCc();
        }
        else if (configType == typeof(StepTypeConstantVoltageConfiguration))
        {
            step.SetDefaultCv();
        }
        else if (configType == typeof(StepTypeGEISConfiguration))
        {
            step.SetDefaultGeis();
        }
        else if (configType == typeof(StepTypePEISConfiguration))
        {
            step.SetDefaultPeis();
        }
        else if (configType == typeof(StepTypeRestConfiguration))
        {
            step.SetDefaultRest();
        }
        else if (configType == typeof(StepTypeVoltageScanConfiguration))
        {
            step.SetDefaultVs();
        }
    }

    /// <summary>
    /// As a record, descriptors compare by the values of DisplayName and StepType.
    /// </summary>
    private record StepTypeDescriptor
    {
        public string DisplayName { get; init; } = string.Empty;
        public Type StepType { get; init; } = typeof(IStepTypeConfiguration);
    }
}
