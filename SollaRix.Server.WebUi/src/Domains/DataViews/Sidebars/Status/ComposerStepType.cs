namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status;

/// <summary>
/// The kind of composer step a running script reports in its output.
/// </summary>
public enum ComposerStepType
{
    Rest,
    Off,
    ConstantCurrent,
    ConstantVoltage,
    EisPotentiostatic,
    EisGalvanostatic,
    VoltageScan,
}
