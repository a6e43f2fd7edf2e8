/*
 * Builds the built-in charts templates from small helpers. Template wraps charts, Chart gives each
 * chart one x and one y axis plus its series, and Series gives every series the same line and
 * marker style. Field and T name database columns. Chart builders such as VoltageVsTime, Nyquist
 * and BodeZ are reused at different positions across templates. Charts, axes, series and fields
 * are new objects on every call, while the three colors are shared static instances.
 */
using SollaRix.Server.Domain.Measurements.Charts.Models;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.Templates.Models;

namespace SollaRix.Server.Domain.Measurements.Templates;

/// <summary>
/// The built-in charts templates. Each has a fixed id, so the migrations that store them again
/// overwrite the earlier copy. The fields are those the controller writes: Output.txt (t, V12, I12,
/// step, cycle), Output-Cycles.txt (cycle, Qd_cyc, Qc_cyc) and Output-Impedance.txt (t, freq and the
/// impedance of Z12, Z1 and Z2).
/// </summary>
public static class DefaultChartsTemplates
{
    private const string Output = "Output.txt";
    private const string Cycles = "Output-Cycles.txt";
    private const string Impedance = "Output-Impedance.txt";

    /// <summary>
    /// Z12 and its single-cell series are black, Z1 is red and Z2 is blue, in every template.
    /// </summary>
    private static readonly ChartSeriesColor E12 = new() { Name = "Black", R = 0, G = 0, B = 0 };
    private static readonly ChartSeriesColor E1 = new() { Name = "Red", R = 255, G = 0, B = 0 };
    private static readonly ChartSeriesColor E2 = new() { Name = "Blue", R = 0, G = 0, B = 255 };

    /// <summary>
    /// The third chart plots the step field against t on a unitless decimal axis.
    /// </summary>
    public static ChartsTemplate CreateTemplate_V_I_Step() => Template("0c1b5c0e-7a5e-4d1f-9b11-1a2f6e0a0001", "V, I, Step vs t", DataViewType.SingleCell,
        VoltageVsTime(0), CurrentVsTime(1), Chart(2, Time(), Axis(""), Series(Output, T, Field("step", ""), E12)));

    public static ChartsTemplate CreateTemplate_Z12_1R_2R_freq() => Template("0c1b5c0e-7a5e-4d1f-9b11-1a2f6e0a0002", "Z12, 1R, 2R vs freq", DataViewType.SingleCell,
        BodeZ(0), BodePhi(1));

    public static ChartsTemplate CreateTemplate_Z12_Z1_Z2_freq() => Template("0c1b5c0e-7a5e-4d1f-9b11-1a2f6e0a0003", "Z12, Z1, Z2 vs freq", DataViewType.SingleCell,
        Nyquist(0), BodeZ(1));

    /// <summary>
    /// The format "|{0}|" gives y fields "|Z12|", "|Z1|" and "|Z2|" against t.
    /// </summary>
    public static ChartsTemplate CreateTemplate_Z12_Z1_Z2_t() => Template("0c1b5c0e-7a5e-4d1f-9b11-1a2f6e0a0004", "Z12, Z1, Z2 vs t", DataViewType.SingleCell,
        Chart(0, Time(), Axis("Ohm"), ImpedanceSeries(T, "|{0}|", "Ohm")));

    public static ChartsTemplate CreateTemplate_Cycles() => Template("0c1b5c0e-7a5e-4d1f-9b11-1a2f6e0a0005", "Cycles", DataViewType.SingleCell,
        VoltageVsTime(0), CurrentVsTime(1), CapacityPerCycle(2));

    public static ChartsTemplate CreateTemplate_CyclesEIS() => Template("0c1b5c0e-7a5e-4d1f-9b11-1a2f6e0a0006", "Cycles + EIS", DataViewType.SingleCell,
        VoltageVsTime(0), CurrentVsTime(1), CapacityPerCycle(2), Nyquist(3), BodeZ(4));

    public static ChartsTemplate CreateTemplate_EIS() => Template("0c1b5c0e-7a5e-4d1f-9b11-1a2f6e0a0007", "EIS", DataViewType.SingleCell,
        Nyquist(0), BodeZ(1), BodePhi(2));

    /// <summary>
    /// Multi-cell charts draw one series per slot from the chart's first series, so each chart
    /// holds one.
    /// </summary>
    public static ChartsTemplate CreateTemplate_MultiCellComparison_2025() => Template("0c1b5c0e-7a5e-4d1f-9b11-1a2f6e0a0008", "Multi Cell Comparison", DataViewType.MultiCell,
        Chart(0, Time(), Axis("V"), Series(Output, T, Field("V12", "V"), null)),
        Chart(1, Axis(""), Axis("mAh"), Series(Cycles, Field("cycle", ""), Field("Qd_cyc", "mAh"), null)));

    public static ChartsTemplate CreateTemplate_CellCompareVsT() => Template("0c1b5c0e-7a5e-4d1f-9b11-1a2f6e0a0009", "Cell Compare vs t", DataViewType.MultiCell,
        Chart(0, Time(), Axis("V"), Series(Output, T, Field("V12", "V"), null)),
        Chart(1, Time(), Axis("mA"), Series(Output, T, Field("I12", "mA"), null)));

    /// <summary>
    /// VoltageVsTime and CurrentVsTime differ only in their y field and unit.
    /// </summary>
    private static TemplateChartSettings VoltageVsTime(int position) =>
        Chart(position, Time(), Axis("V"), Series(Output, T, Field("V12", "V"), E12));

    private static TemplateChartSettings CurrentVsTime(int position) =>
        Chart(position, Time(), Axis("mA"), Series(Output, T, Field("I12", "mA"), E12));

    /// <summary>
    /// Two series share the cycle x field: Qd_cyc in blue and Qc_cyc in red.
    /// </summary>
    private static TemplateChartSettings CapacityPerCycle(int position) =>
        Chart(position, Axis(""), Axis("mAh"),
            Series(Cycles, Field("cycle", ""), Field("Qd_cyc", "mAh"), E2),
            Series(Cycles, Field("cycle", ""), Field("Qc_cyc", "mAh"), E1));

    /// <summary>
    /// Real against imaginary impedance, one to one, with the imaginary axis inverted.
    /// </summary>
    private static TemplateChartSettings Nyquist(int position)
    {
        // With a null x, each series plots "Im(Z1)" against "Re(Z1)", and likewise for Z12 and Z2.
        var chart = Chart(position, Axis("Ohm"), Axis("Ohm", invert: true), ImpedanceSeries(null, "Im({0})", "Ohm"));
        chart.AspectRatioOneToOne = true;
        chart.ShowXZero = true;
        chart.ShowYZero = true;
        return chart;
    }

    /// <summary>
    /// Both axes are logarithmic, with frequency in Hz against "|Z|" in Ohm.
    /// </summary>
    private static TemplateChartSettings BodeZ(int position) =>
        Chart(position, Axis("Hz", log: true), Axis("Ohm", log: true), ImpedanceSeries(Field("freq", "Hz"), "|{0}|", "Ohm"));

    /// <summary>
    /// The frequency axis is logarithmic, and the phase axis in degrees is inverted, not
    /// logarithmic.
    /// </summary>
    private static TemplateChartSettings BodePhi(int position) =>
        Chart(position, Axis("Hz", log: true), Axis("deg", invert: true), ImpedanceSeries(Field("freq", "Hz"), "phi({0})", "deg"));

    /// <summary>
    /// One series each for Z12, Z1 and Z2; a null x takes the real part of the same impedance.
    /// </summary>
    private static TemplateChartSeries[] ImpedanceSeries(IChartSeriesField? x, string yFormat, string unit) =>
        new[] { ("Z12", E12), ("Z1", E1), ("Z2", E2) }
            .Select(z => Series(Impedance, x ?? Field($"Re({z.Item1})", "Ohm"), Field(string.Format(yFormat, z.Item1), unit), z.Item2))
            .ToArray();

    /// <summary>
    /// Guid.Parse throws FormatException on a malformed id string; the charts array is stored as
    /// given.
    /// </summary>
    private static ChartsTemplate Template(string id, string name, DataViewType type, params TemplateChartSettings[] charts) => new()
    {
        Id = Guid.Parse(id),
        Name = name,
        DataViewType = type,
        Settings = charts
    };

    /// <summary>
    /// AxisId stays at its empty default here, and Series leaves XAxisId and YAxisId empty too.
    /// </summary>
    private static TemplateChartSettings Chart(int position, ChartAxis x, ChartAxis y, params TemplateChartSeries[] series) => new()
    {
        Position = position,
        XAxes = [x],
        YAxes = [y],
        Series = series
    };

    /// <summary>
    /// Time axes use the "timespan" data type with format "s"; Axis sets the "decimal" type and no
    /// format.
    /// </summary>
    private static ChartAxis Time() => new() { Unit = "s", DataType = "timespan", Format = "s" };

    private static ChartAxis Axis(string unit, bool log = false, bool invert = false) =>
        new() { Unit = unit, DataType = "decimal", Log = log, Invert = invert };

    /// <summary>
    /// The property builds a new field on every access.
    /// </summary>
    private static ChartSeriesDatabaseField T => Field("t", "s");

    private static ChartSeriesDatabaseField Field(string name, string unit) => new() { Name = name, Unit = unit };

    /// <summary>
    /// Name and InitiallyVisible stay null and AutoMarker keeps its true default; a null color
    /// leaves LineColor unset, as in the multi-cell templates.
    /// </summary>
    private static TemplateChartSeries Series(string file, IChartSeriesField x, IChartSeriesField y, ChartSeriesColor? color) => new()
    {
        SourceFileName = file,
        XField = x,
        YField = y,
        Style = new ChartSeriesStyle
        {
            LineType = ChartSeriesLineType.Auto,
            MarkerType = ChartSeriesMarkerType.Point,
            LineColor = color
        }
    };
}
