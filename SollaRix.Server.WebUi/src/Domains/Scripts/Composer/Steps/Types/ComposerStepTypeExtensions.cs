/*
 * Maps composer step settings to connection-matrix options and to a per-path current triple. Step
 * configurations are dispatched by concrete type to either the current-set mapping or the
 * voltage-selection mapping. The triple is built on top of the current-set mapping, so the option
 * and the triple always name the same path. The milliampere value goes unchanged into that path's
 * slot, and the other slots stay zero.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.WebUi.Shared.ScriptExecutions.ConnectionMatrices;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Types;

public static class ComposerStepTypeExtensions
{
    /// <summary>
    /// Only I12, I1R and I2R get their same-named option, and any other selection falls through to
    /// None.
    /// </summary>
    public static ConnectionMatrixViewModelOptions FromCurrentSet(this CurrentSet currentSet)
    {
        return currentSet.CurrentSelection switch
        {
            CurrentSelection.I12 => ConnectionMatrixViewModelOptions.I12,
            CurrentSelection.I1R => ConnectionMatrixViewModelOptions.I1R,
            CurrentSelection.I2R => ConnectionMatrixViewModelOptions.I2R,
            _ => ConnectionMatrixViewModelOptions.None
        };
    }

    public static (double i12, double i1r, double i2r) CurrentsFromCurrentSet(this CurrentSet currentSet)
    {
        // For example, selection I1R with CurrentMilliAmpere 5 gives (0, 5, 0). A selection that
        // maps to None gives all zeros, so its current value is dropped.
        return (currentSet.FromCurrentSet()) switch
        {
            ConnectionMatrixViewModelOptions.I12 => (currentSet.CurrentMilliAmpere, 0, 0),
            ConnectionMatrixViewModelOptions.I1R => (0, currentSet.CurrentMilliAmpere, 0),
            ConnectionMatrixViewModelOptions.I2R => (0, 0, currentSet.CurrentMilliAmpere),
            _ => (0, 0, 0),
        };
    }

    public static ConnectionMatrixViewModelOptions FromVoltageSelection(this VoltageSelection voltageSelection)
    {
        // Each listed pairing maps to its same-named option, and anything else becomes None.
        return voltageSelection switch
        {
            VoltageSelection.V12_I12 => ConnectionMatrixViewModelOptions.V12_I12,
            VoltageSelection.V1R_I12 => ConnectionMatrixViewModelOptions.V1R_I12,
            VoltageSelection.V2R_I12 => ConnectionMatrixViewModelOptions.V2R_I12,
            VoltageSelection.V1R_I1R => ConnectionMatrixViewModelOptions.V1R_I1R,
            VoltageSelection.V2R_I2R => ConnectionMatrixViewModelOptions.V2R_I2R,
            _ => ConnectionMatrixViewModelOptions.None
        };
    }

    public static ConnectionMatrixViewModelOptions FromIStepTypeConfiguration(this IStepTypeConfiguration stepTypeConfiguration)
    {
        // Constant current and GEIS read their current set, while constant voltage, PEIS and
        // voltage scan read their voltage selection. Off, rest, unknown types and a null
        // configuration end in None, because type patterns never match null but the discard does.
        return (stepTypeConfiguration) switch
        {
            StepTypeConstantCurrentConfiguration stepTypeConstantCurrentConfiguration => stepTypeConstantCurrentConfiguration.Current.FromCurrentSet(),
            StepTypeConstantVoltageConfiguration stepTypeConstantVoltageConfiguration => stepTypeConstantVoltageConfiguration.Voltage.VoltageSelection.FromVoltageSelection(),
            StepTypeGEISConfiguration stepTypeGEISConfiguration => stepTypeGEISConfiguration.Current.FromCurrentSet(),
            StepTypeOffConfiguration => ConnectionMatrixViewModelOptions.None,
            StepTypePEISConfiguration stepTypePEISConfiguration => stepTypePEISConfiguration.Voltage.VoltageSelection.FromVoltageSelection(),
            StepTypeRestConfiguration => ConnectionMatrixViewModelOptions.None,
            StepTypeVoltageScanConfiguration stepTypeVoltageScanConfiguration => stepTypeVoltageScanConfiguration.VoltageSelection.FromVoltageSelection(),
            _ => ConnectionMatrixViewModelOptions.None
        };
    }
    
    public static (double i12, double i1r, double i2r) CurrentsFromIStepTypeConfiguration(this IStepTypeConfiguration stepTypeConfiguration)
    {
        // Only constant-current and GEIS steps can give nonzero currents. Voltage-driven steps
        // still get an option above but return zeros here, and null also returns zeros.
        return (stepTypeConfiguration) switch
        {
            StepTypeConstantCurrentConfiguration stepTypeConstantCurrentConfiguration => 
                stepTypeConstantCurrentConfiguration.Current.CurrentsFromCurrentSet(),
            StepTypeGEISConfiguration stepTypeGEISConfiguration => 
                stepTypeGEISConfiguration.Current.CurrentsFromCurrentSet(),
            _ => (0, 0, 0),
        };
    }
}
