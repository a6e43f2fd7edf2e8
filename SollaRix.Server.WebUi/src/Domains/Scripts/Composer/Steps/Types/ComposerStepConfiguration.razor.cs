/*
 * Renders the editing controls for one step's type-specific settings, choosing them by the runtime
 * type of StepTypeConfiguration: constant current, constant voltage, GEIS, PEIS or voltage scan;
 * any other type, or null, renders only the diagnostic counter. Each control writes user edits
 * straight into the configuration object and then calls StepTypeConfigurationChangedHandler, which
 * raises StepTypeConfigurationChanged with that same object. OnParametersSet narrows
 * ReasonMessages to the "TypeConfiguration" subset before anything renders, and that subset is
 * narrowed again per child or handed to fields with a property name. Re-rendering is gated:
 * ShouldRender allows one render each time Rerender sees a new combined hash of the configuration
 * and the narrowed messages.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.WebUi.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Types;

/// <summary>
/// Component that edits a step's type configuration in place and reports each edit upward; it keeps
/// no copy of the configuration, so the parent's object and this form always share one instance.
/// </summary>
public class ComposerStepConfiguration : ComponentBase
{
    /// <summary>
    /// CSS class name for horizontal spacing between controls on one row.
    /// </summary>
    private const string ColumnGap = "gap-2";
    /// <summary>
    /// CSS class name for vertical spacing below a row; the GEIS branch puts it on the wrapper divs
    /// around its current set and amplitude adaption.
    /// </summary>
    private const string RowGap = "mb-2";

    /// <summary>
    /// The integer arguments are sequence numbers that Blazor's diff uses to match frames between
    /// renders, so each must stay unique and fixed for its position; a new control needs fresh
    /// numbers rather than numbers reused from another branch.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Emitted before any type test, so the counter appears on every render whatever the
        // configuration type, with the configuration and the narrowed messages as its data.
        __builder.OpenComponent<SollaRix.Server.WebUi.Shared.Controls.Disgnostics.RenderCounter>(0);
        __builder.AddComponentParameter(1, "Key", "stepTypeConfiguration");
        __builder.AddComponentParameter(2, "Data1", StepTypeConfiguration);
        __builder.AddComponentParameter(3, "Data2", _stepTypeReasonMessages);
        __builder.CloseComponent();
        {
            // The type tests run in order and the first match wins, so a class deriving from an
            // earlier-tested type would get the earlier form; null fails every test and leaves
            // only the counter.
            if (StepTypeConfiguration is StepTypeConstantCurrentConfiguration constantCurrentConfiguration)
            {
                {
                    // Narrows the "TypeConfiguration" messages once more, through GetMessagesFor
                    // with "Current", so the current-set control receives only that subset.
                    ReasonMessagesDto[] stepTypeMessages = _stepTypeReasonMessages.GetMessagesFor("Current");

                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerCurrentSet>(4);
                    // No value-changed callback is passed here; the child gets the handler itself,
                    // which always reports the whole StepTypeConfiguration, not the nested Current
                    // value.
                    __builder.AddComponentParameter(5, "CurrentSet", constantCurrentConfiguration.Current);
                    __builder.AddComponentParameter(6, "StepTypeConfigurationChangedHandler", StepTypeConfigurationChangedHandler);
                    __builder.AddComponentParameter(7, "ReasonMessages", stepTypeMessages);
                    __builder.CloseComponent();
                }
            }
            else
            {
                {
                    if (StepTypeConfiguration is StepTypeConstantVoltageConfiguration constantVoltageConfiguration)
                    {
                        {
                            // Same pattern as the current branch, but with the "Voltage" subset
                            // and the nested Voltage value.
                            ReasonMessagesDto[] stepTypeMessages = _stepTypeReasonMessages.GetMessagesFor("Voltage");

                            __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerVoltageSet>(8);
                            __builder.AddComponentParameter(9, "VoltageSet", constantVoltageConfiguration.Voltage);
                            __builder.AddComponentParameter(10, "StepTypeConfigurationChangedHandler", StepTypeConfigurationChangedHandler);
                            __builder.AddComponentParameter(11, "ReasonMessages", stepTypeMessages);
                            __builder.CloseComponent();
                        }
                    }
                    else
                    {
                        // GEIS stacks four rows: a current set, an amplitude in mA, an amplitude
                        // adaption block and a frequency scan range with points per decade.
                        if (StepTypeConfiguration is StepTypeGEISConfiguration geisConfiguration)
                        {
                            {
                                // GEIS reuses the "Current" key for its current-set messages, the
                                // same key the constant-current branch uses.
                                ReasonMessagesDto[] stepTypeMessages = _stepTypeReasonMessages.GetMessagesFor("Current");

                                // Wrapper div carrying RowGap, because spacing for this current
                                // set comes from its container rather than from a CssClass
                                // parameter as in the PEIS branch.
                                __builder.OpenElement(12, "div");
                                __builder.AddAttribute(13, "class", $"{RowGap}");
                                __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerCurrentSet>(14);
                                __builder.AddComponentParameter(15, "CurrentSet", geisConfiguration.Current);
                                __builder.AddComponentParameter(16, "StepTypeConfigurationChangedHandler", StepTypeConfigurationChangedHandler);
                                __builder.AddComponentParameter(17, "ReasonMessages", stepTypeMessages);
                                __builder.CloseComponent();
                                __builder.CloseElement();
                            }
                            __builder.OpenElement(18, "div");
                            __builder.AddAttribute(19, "class", "d-flex mb-2");
                            __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(20);
                            __builder.AddComponentParameter(21, "Label", "Amplitude");
                            __builder.AddComponentParameter(22, "Unit", "mA");
                            // Field controls get the whole "TypeConfiguration" subset plus a
                            // ValidationPropertyName, unlike the set controls above, which get a
                            // list already filtered by key.
                            __builder.AddComponentParameter(23, "ReasonMessages", _stepTypeReasonMessages);
                            __builder.AddComponentParameter(24, "ValidationPropertyName", "AmplitudeMilliAmpere");
                            __builder.AddComponentParameter(25, "DoubleValue", geisConfiguration.AmplitudeMilliAmpere);
                            // The lambda assigns the new value before awaiting the handler, so the
                            // event carries the updated object. Because the callback is created
                            // with this as its receiver, Blazor calls StateHasChanged on this
                            // component after it runs, but ShouldRender still decides whether that
                            // render happens.
                            __builder.AddComponentParameter(26, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                            {
                                geisConfiguration.AmplitudeMilliAmpere = __value;
                                return StepTypeConfigurationChangedHandler();
                            }));
                            __builder.CloseComponent();
                            __builder.CloseElement();
                            __builder.OpenElement(27, "div");
                            __builder.AddAttribute(28, "class", $"{RowGap}");
                            __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerAmplitudeAdaption>(29);
                            // The adaption control receives the whole GEIS configuration object,
                            // not a single value, so it can read and write several of its members
                            // before calling the handler.
                            __builder.AddComponentParameter(30, "GEISConfiguration", geisConfiguration);
                            __builder.AddComponentParameter(31, "StepTypeConfigurationChangedHandler", StepTypeConfigurationChangedHandler);
                            __builder.AddComponentParameter(32, "ReasonMessages", _stepTypeReasonMessages);
                            __builder.CloseComponent();
                            __builder.CloseElement();
                            __builder.OpenElement(33, "div");
                            // flex-wrap lets the "from" and "to" fields move onto a second line
                            // when the row is narrow; the markup whitespace between them keeps
                            // inline spacing.
                            __builder.AddAttribute(34, "class", "d-flex flex-wrap gap-2 mb-2");
                            __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(35);
                            __builder.AddComponentParameter(36, "Label", "Freq. scan from");
                            __builder.AddComponentParameter(37, "Unit", "Hz");
                            __builder.AddComponentParameter(38, "ReasonMessages", _stepTypeReasonMessages);
                            __builder.AddComponentParameter(39, "ValidationPropertyName", "FrequencyScanFromHz");
                            __builder.AddComponentParameter(40, "DoubleValue", geisConfiguration.FrequencyScanFromHz);
                            __builder.AddComponentParameter(41, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                            {
                                geisConfiguration.FrequencyScanFromHz = __value;
                                return StepTypeConfigurationChangedHandler();
                            }));
                            __builder.CloseComponent();
                            __builder.AddMarkupContent(42, "\n\t\t");
                            __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(43);
                            __builder.AddComponentParameter(44, "Label", "to");
                            __builder.AddComponentParameter(45, "Unit", "Hz");
                            __builder.AddComponentParameter(46, "ReasonMessages", _stepTypeReasonMessages);
                            __builder.AddComponentParameter(47, "ValidationPropertyName", "FrequencyScanToHz");
                            __builder.AddComponentParameter(48, "DoubleValue", geisConfiguration.FrequencyScanToHz);
                            __builder.AddComponentParameter(49, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                            {
                                geisConfiguration.FrequencyScanToHz = __value;
                                return StepTypeConfigurationChangedHandler();
                            }));
                            __builder.CloseComponent();
                            __builder.CloseElement();
                            __builder.AddMarkupContent(50, "\n\t");
                            __builder.OpenElement(51, "div");
                            __builder.AddAttribute(52, "class", "d-flex gap-2");
                            __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(53);
                            __builder.AddComponentParameter(54, "Label", "with");
                            __builder.AddComponentParameter(55, "Unit", "points per frequency decade");
                            __builder.AddComponentParameter(56, "ReasonMessages", _stepTypeReasonMessages);
                            __builder.AddComponentParameter(57, "ValidationPropertyName", "FrequencyPerDecadeHz");
                            __builder.AddComponentParameter(58, "DoubleValue", geisConfiguration.FrequencyPerDecadeHz);
                            __builder.AddComponentParameter(59, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                            {
                                geisConfiguration.FrequencyPerDecadeHz = __value;
                                return StepTypeConfigurationChangedHandler();
                            }));
                            __builder.CloseComponent();
                            __builder.CloseElement();
                        }
                        else
                        {
                            // PEIS mirrors GEIS with a voltage set instead of a current set, an
                            // amplitude in mV and no adaption block.
                            if (StepTypeConfiguration is StepTypePEISConfiguration peisConfiguration)
                            {
                                {
                                    // Uses the "Voltage" subset, the same key as the
                                    // constant-voltage branch.
                                    ReasonMessagesDto[] stepTypeMessages = _stepTypeReasonMessages.GetMessagesFor("Voltage");

                                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerVoltageSet>(60);
                                    __builder.AddComponentParameter(61, "VoltageSet", peisConfiguration.Voltage);
                                    __builder.AddComponentParameter(62, "StepTypeConfigurationChangedHandler", StepTypeConfigurationChangedHandler);
                                    // Spacing is passed as a CssClass parameter instead of a
                                    // wrapper div, so the voltage set control applies "gap-2 mb-2"
                                    // itself.
                                    __builder.AddComponentParameter(63, "CssClass", "gap-2 mb-2");
                                    __builder.AddComponentParameter(64, "ReasonMessages", stepTypeMessages);
                                    __builder.CloseComponent();
                                    __builder.OpenElement(65, "div");
                                    __builder.AddAttribute(66, "class", "d-flex gap-2 mb-2");
                                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(67);
                                    __builder.AddComponentParameter(68, "Label", "Amplitude");
                                    __builder.AddComponentParameter(69, "Unit", "mV");
                                    __builder.AddComponentParameter(70, "ReasonMessages", _stepTypeReasonMessages);
                                    __builder.AddComponentParameter(71, "ValidationPropertyName", "AmplitudeMilliVolts");
                                    __builder.AddComponentParameter(72, "DoubleValue", peisConfiguration.AmplitudeMilliVolts);
                                    // Same write-then-notify order as the other fields: the
                                    // assignment lands on the shared PEIS object before the parent
                                    // is told.
                                    __builder.AddComponentParameter(73, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                                    {
                                        peisConfiguration.AmplitudeMilliVolts = __value;
                                        return StepTypeConfigurationChangedHandler();
                                    }));
                                    __builder.CloseComponent();
                                    __builder.CloseElement();
                                    __builder.AddMarkupContent(74, "\n\t");
                                    __builder.OpenElement(75, "div");
                                    __builder.AddAttribute(76, "class", "d-flex flex-wrap gap-2 mb-2");
                                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(77);
                                    __builder.AddComponentParameter(78, "Label", "Freq. scan from");
                                    __builder.AddComponentParameter(79, "Unit", "Hz");
                                    __builder.AddComponentParameter(80, "ReasonMessages", _stepTypeReasonMessages);
                                    __builder.AddComponentParameter(81, "ValidationPropertyName", "FrequencyScanFromHz");
                                    __builder.AddComponentParameter(82, "DoubleValue", peisConfiguration.FrequencyScanFromHz);
                                    __builder.AddComponentParameter(83, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                                    {
                                        peisConfiguration.FrequencyScanFromHz = __value;
                                        return StepTypeConfigurationChangedHandler();
                                    }));
                                    __builder.CloseComponent();
                                    __builder.AddMarkupContent(84, "\n\t\t");
                                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(85);
                                    __builder.AddComponentParameter(86, "Label", "to");
                                    __builder.AddComponentParameter(87, "Unit", "Hz");
                                    __builder.AddComponentParameter(88, "ReasonMessages", _stepTypeReasonMessages);
                                    __builder.AddComponentParameter(89, "ValidationPropertyName", "FrequencyScanToHz");
                                    __builder.AddComponentParameter(90, "DoubleValue", peisConfiguration.FrequencyScanToHz);
                                    __builder.AddComponentParameter(91, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                                    {
                                        peisConfiguration.FrequencyScanToHz = __value;
                                        return StepTypeConfigurationChangedHandler();
                                    }));
                                    __builder.CloseComponent();
                                    __builder.CloseElement();
                                    __builder.AddMarkupContent(92, "\n\t");
                                    __builder.OpenElement(93, "div");
                                    __builder.AddAttribute(94, "class", "d-flex gap-2");
                                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(95);
                                    __builder.AddComponentParameter(96, "Label", "with");
                                    __builder.AddComponentParameter(97, "Unit", "points per frequency decade");
                                    __builder.AddComponentParameter(98, "ReasonMessages", _stepTypeReasonMessages);
                                    __builder.AddComponentParameter(99, "ValidationPropertyName", "FrequencyPerDecadeHz");
                                    __builder.AddComponentParameter(100, "DoubleValue", peisConfiguration.FrequencyPerDecadeHz);
                                    __builder.AddComponentParameter(101, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                                    {
                                        peisConfiguration.FrequencyPerDecadeHz = __value;
                                        return StepTypeConfigurationChangedHandler();
                                    }));
                                    __builder.CloseComponent();
                                    __builder.CloseElement();
                                }
                            }
                            else
                            {
                                // Voltage scan has no set control and passes no pre-filtered
                                // messages; every field reads from the whole "TypeConfiguration"
                                // subset.
                                if (StepTypeConfiguration is StepTypeVoltageScanConfiguration vsConfiguration)
                                {
                                    __builder.OpenElement(102, "div");
                                    __builder.AddAttribute(103, "class", "d-flex flex-wrap gap-2 mb-2");
                                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerSelectField<VoltageSelection, VoltageSelection>>(104);
                                    // Enum.GetValues returns every VoltageSelection member sorted
                                    // by underlying value, so option order follows the numeric
                                    // values rather than text, and a new array is built on each
                                    // render.
                                    __builder.AddComponentParameter(105, "Data", Enum.GetValues<VoltageSelection>());
                                    // Option text comes from ToDescriptionString, so the label
                                    // shown is that extension's text for each member rather than
                                    // the C# member name.
                                    __builder.AddComponentParameter(106, "TextSelector", (VoltageSelection selection) => selection.ToDescriptionString());
                                    __builder.AddComponentParameter(107, "Label", "Scan");
                                    __builder.AddComponentParameter(108, "Value", vsConfiguration.VoltageSelection);
                                    __builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<VoltageSelection>(this, __value =>
                                    {
                                        vsConfiguration.VoltageSelection = __value;
                                        return StepTypeConfigurationChangedHandler();
                                    }));
                                    __builder.CloseComponent();
                                    __builder.AddMarkupContent(110, "\n\t\t");
                                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(111);
                                    __builder.AddComponentParameter(112, "Label", "with slew-rate =");
                                    __builder.AddComponentParameter(113, "Unit", "mV/s");
                                    __builder.AddComponentParameter(114, "ReasonMessages", _stepTypeReasonMessages);
                                    __builder.AddComponentParameter(115, "ValidationPropertyName", "SlewRateMilliVoltPerSecond");
                                    __builder.AddComponentParameter(116, "DoubleValue", vsConfiguration.SlewRateMilliVoltPerSecond);
                                    __builder.AddComponentParameter(117, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                                    {
                                        vsConfiguration.SlewRateMilliVoltPerSecond = __value;
                                        return StepTypeConfigurationChangedHandler();
                                    }));
                                    __builder.CloseComponent();
                                    __builder.CloseElement();
                                    __builder.AddMarkupContent(118, "\n\t");
                                    __builder.OpenElement(119, "div");
                                    __builder.AddAttribute(120, "class", "d-flex flex-wrap gap-2");
                                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerDoubleField>(121);
                                    // No Unit is given because the unit is chosen by the SetUnit
                                    // select placed right after this field on the same row.
                                    __builder.AddComponentParameter(122, "Label", "start scan at");
                                    __builder.AddComponentParameter(123, "ReasonMessages", _stepTypeReasonMessages);
                                    __builder.AddComponentParameter(124, "ValidationPropertyName", "StartScanAtVoltage");
                                    __builder.AddComponentParameter(125, "DoubleValue", vsConfiguration.StartScanAtVoltage);
                                    __builder.AddComponentParameter(126, "DoubleValueChanged", EventCallback.Factory.Create<double>(this, __value =>
                                    {
                                        vsConfiguration.StartScanAtVoltage = __value;
                                        return StepTypeConfigurationChangedHandler();
                                    }));
                                    __builder.CloseComponent();
                                    __builder.AddMarkupContent(127, "\n\t\t");
                                    __builder.OpenComponent<SollaRix.Server.WebUi.Domains.Scripts.Composer.Controls.ComposerSelectField<VoltageSetUnit, VoltageSetUnit>>(128);
                                    // Lists every VoltageSetUnit member; changing it writes
                                    // SetUnit and notifies the parent like the numeric fields do.
                                    __builder.AddComponentParameter(129, "Data", Enum.GetValues<VoltageSetUnit>());
                                    __builder.AddComponentParameter(130, "TextSelector", (VoltageSetUnit selection) => selection.ToDescriptionString());
                                    __builder.AddComponentParameter(131, "Value", vsConfiguration.SetUnit);
                                    __builder.AddComponentParameter(132, "ValueChanged", EventCallback.Factory.Create<VoltageSetUnit>(this, __value =>
                                    {
                                        vsConfiguration.SetUnit = __value;
                                        return StepTypeConfigurationChangedHandler();
                                    }));
                                    __builder.CloseComponent();
                                    __builder.CloseElement();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Edited in place by the controls above; when null, or of an unhandled type, only the counter
    /// renders.
    /// </summary>
    [Parameter] public IStepTypeConfiguration? StepTypeConfiguration { get; set; }

    /// <summary>
    /// Raised with the same instance that was passed in, after a control has already changed one of
    /// its members.
    /// </summary>
    [Parameter] public EventCallback<IStepTypeConfiguration?> StepTypeConfigurationChanged { get; set; }

    /// <summary>
    /// Full message list from the parent; only its "TypeConfiguration" subset is used here,
    /// selected in OnParametersSet.
    /// </summary>
    [Parameter] public ReasonMessagesDto[] ReasonMessages { get; set; }

    /// <summary>
    /// Recomputed in OnParametersSet on every parameter set; it feeds the render branches and the
    /// hash that decides re-rendering.
    /// </summary>
    private ReasonMessagesDto[] _stepTypeReasonMessages;

    /// <summary>
    /// Each read of this property creates a new delegate, so child controls receive a different
    /// handler instance every time this component renders.
    /// </summary>
    private Func<Task> StepTypeConfigurationChangedHandler =>
        async () => { await StepTypeConfigurationChanged.InvokeAsync(StepTypeConfiguration); };

    #region Rerender
    /// <summary>
    /// One-shot flag: Rerender sets it when the hash changes and ShouldRender clears it after
    /// allowing a single render.
    /// </summary>
    private bool _shouldRender;
    /// <summary>
    /// Starts at zero and holds the hash from the last parameter set that triggered a render.
    /// </summary>
    private Int32 _hashCode;
    /// <summary>
    /// Combines the configuration's own hash with a sequence hash of the narrowed messages. Edits
    /// change members of the same object, so they alter this value only if the configuration's
    /// GetHashCode depends on those members; two different states with equal hashes would also skip
    /// a render.
    /// </summary>
    private Int32 NewHashCode => HashCode.Combine(StepTypeConfiguration?.GetHashCode(), _stepTypeReasonMessages.SafeSequenceGetHashCode());

    /// <summary>
    /// Called after parameters are set. If the new hash equals the stored one, it returns without
    /// touching the flag; otherwise it stores the hash and arms one render. For example, a parent
    /// that re-renders and passes the same configuration and messages produces the same hash, so
    /// this component skips rendering.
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
    /// Blazor does not call this for the first render, so the initial form always appears even when
    /// the first hash equals the starting zero. After that, every StateHasChanged, including the
    /// automatic one after each callback above, is refused unless Rerender armed the flag since the
    /// last render.
    /// </summary>
    protected override bool ShouldRender()
    {
        if (_shouldRender)
        {
            // Cleared before returning true, so a second StateHasChanged in the same cycle does
            // not render again.
            _shouldRender = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The messages must be narrowed before Rerender runs, because the hash includes the narrowed
    /// array; reversing the two calls would compare against the previous parameter set's messages.
    /// </summary>
    protected override void OnParametersSet()
    {
        _stepTypeReasonMessages = ReasonMessages.GetMessagesFor("TypeConfiguration");
        Rerender();
    }
    #endregion
}
