/*
 * Builds preset chart configurations for impedance and cycling data by filling in a mutable
 * UpdateChartSettingsDto. Each public Setup method first calls Reset to clear the series,
 * zero-line flags, initial filter, aspect lock and every axis option. It then appends the series
 * that one Create method builds for each slot, and only after that sets the axis flags the preset
 * needs. The Create methods are public and independent: each returns a fresh series array tied to
 * the slot by SlotId and to an output file by name, so they can also add series without a reset.
 * Series appear in slot order, and each slot contributes three series to the impedance presets.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions;

public static class ChartExamples
{
    /// <summary>
    /// Every Nyquist and Bode series carries this name as its SourceFileName, so changing it moves
    /// all impedance series to another file at once.
    /// </summary>
    public const string OutputImpedanceFileName = "Output-Impedance.txt";

    /// <summary>
    /// Used as the SourceFileName of the retention and both slippage series, which read per-cycle
    /// columns such as cycle, Qd_cyc and Qc_cyc.
    /// </summary>
    public const string OutputCyclesFileName = "Output-Cycles.txt";

    /// <summary>
    /// Produces three series per slot, plotting imaginary against real part, on an equal-scale plot
    /// that keeps both zero lines.
    /// </summary>
    public static void SetupNyquist(UpdateChartSettingsDto chart, ResolvedDataViewSlotDto[] slots)
    {
        Reset(chart);

        foreach (ResolvedDataViewSlotDto slot in slots)
        {
            // Concat plus ToArray rebuilds the array for each slot and appends after the series of
            // earlier slots. With an empty slots array the chart ends with no series but still
            // gets the axis settings below.
            chart.Series = chart.Series.Concat(CreateNyquistSeries(slot)).ToArray();
        }

        // These flags must come after Reset, which would clear them. First throws
        // InvalidOperationException when the chart has no Y axis, and only the first Y axis
        // changes. Inverting flips the imaginary axis, so the negative imaginary impedance common
        // in Nyquist plots rises upward.
        chart.YAxes.First().Invert = true;
        // The one-to-one aspect keeps real and imaginary parts on the same scale, and the two zero
        // flags keep the origin lines in view.
        chart.AspectRatioOneToOne = true;
        chart.ShowXZero = true;
        chart.ShowYZero = true;
    }

    /// <summary>
    /// Magnitude against frequency, three series per slot.
    /// </summary>
    public static void SetupBodeZ(UpdateChartSettingsDto chart, ResolvedDataViewSlotDto[] slots)
    {
        Reset(chart);

        foreach (ResolvedDataViewSlotDto slot in slots)
        {
            chart.Series = chart.Series.Concat(CreateBodeZSeries(slot)).ToArray();
        }

        // Both axes are logarithmic because frequency and impedance magnitude span decades. Only
        // the first axis of each list changes; extra axes keep the defaults Reset gave them.
        chart.YAxes.First().Log = true;
        chart.XAxes.First().Log = true;
    }

    /// <summary>
    /// Phase against frequency, three series per slot.
    /// </summary>
    public static void SetupBodePhi(UpdateChartSettingsDto chart, ResolvedDataViewSlotDto[] slots)
    {
        Reset(chart);

        foreach (ResolvedDataViewSlotDto slot in slots)
        {
            chart.Series = chart.Series.Concat(CreateBodePhiSeries(slot)).ToArray();
        }

        // Phase stays on a linear but inverted Y axis over a logarithmic frequency axis.
        chart.YAxes.First().Invert = true;
        chart.XAxes.First().Log = true;
    }

    /// <summary>
    /// This preset and the next three keep every axis at the defaults Reset restores, and add one
    /// series per slot.
    /// </summary>
    public static void SetupCapacityRetention(UpdateChartSettingsDto chart, ResolvedDataViewSlotDto[] slots)
    {
        Reset(chart);

        foreach (ResolvedDataViewSlotDto slot in slots)
        {
            chart.Series = chart.Series.Concat(CreateCapacityRetentionSeries(slot)).ToArray();
        }
    }

    public static void SetupCapacitySlippagePerCycle(UpdateChartSettingsDto chart, ResolvedDataViewSlotDto[] slots)
    {
        Reset(chart);

        foreach (ResolvedDataViewSlotDto slot in slots)
        {
            chart.Series = chart.Series.Concat(CreateCapacitySlippagePerCycleSeries(slot)).ToArray();
        }
    }

    public static void SetupCapacitySlippageAccumulated(UpdateChartSettingsDto chart, ResolvedDataViewSlotDto[] slots)
    {
        Reset(chart);

        foreach (ResolvedDataViewSlotDto slot in slots)
        {
            chart.Series = chart.Series.Concat(CreateCapacitySlippageAccumulatedSeries(slot)).ToArray();
        }
    }

    /// <summary>
    /// Slots without an Output.txt output contribute nothing, because the creator returns an empty
    /// array for them.
    /// </summary>
    public static void SetupChargeDischargeVsCapacity(UpdateChartSettingsDto chart, ResolvedDataViewSlotDto[] slots)
    {
        Reset(chart);

        foreach (ResolvedDataViewSlotDto slot in slots)
        {
            chart.Series = chart.Series.Concat(CreateChargeDischargeVsCapacitySeries(slot)).ToArray();
        }
    }

    /// <summary>
    /// Clears everything any preset may set, so switching presets leaves no inverted or logarithmic
    /// axis, zero line or aspect lock behind. Axes are edited in place, and the same ChartAxisDto
    /// objects stay in XAxes and YAxes.
    /// </summary>
    private static void Reset(UpdateChartSettingsDto chart)
    {
        chart.Series = [];
        chart.ShowXZero = false;
        chart.ShowYZero = false;
        // No preset here sets a filter, but a reset still drops any earlier one.
        chart.InitialFilter = null;
        chart.AspectRatioOneToOne = false;

        foreach (ChartAxisDto axis in chart.XAxes.Concat(chart.YAxes))
        {
            axis.Absolute = false;
            // Format and Unit become empty strings rather than null.
            axis.Format = "";
            axis.Unit = "";
            axis.Invert = false;
            axis.Log = false;
        }
    }

    public static UpdateChartSeriesDto[] CreateNyquistSeries(ResolvedDataViewSlotDto slot)
    {
        // The tuple cast builds a database field for the freq column in Hz. It is turned into a
        // label once, and that one label object goes into all three LabelFields arrays.
        var label = ((ChartSeriesDatabaseFieldDto)("freq", "Hz")).ToLabel();

        return
        [
            new UpdateChartSeriesDto()
            {
                // Each of the three series plots imaginary against real part for one impedance
                // (Z12, Z1, Z2) from the same slot and file. Colors come from the E12, E1 and E2
                // helpers, so an impedance has the same color in the Nyquist and Bode presets, and
                // every slot reuses the same three colors.
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Auto,
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                    LineColor = ChartLineColorConstants.GetE12Color()
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputImpedanceFileName,
                XField = (ChartSeriesDatabaseFieldDto)("Re(Z12)", "Ohm"),
                YField = (ChartSeriesDatabaseFieldDto)("Im(Z12)", "Ohm"),
                LabelFields = [label],
            },

            new UpdateChartSeriesDto()
            {
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Auto,
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                    LineColor = ChartLineColorConstants.GetE1Color()
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputImpedanceFileName,
                XField = (ChartSeriesDatabaseFieldDto)("Re(Z1)", "Ohm"),
                YField = (ChartSeriesDatabaseFieldDto)("Im(Z1)", "Ohm"),
                LabelFields = [label],
            },

            new UpdateChartSeriesDto()
            {
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Auto,
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                    LineColor = ChartLineColorConstants.GetE2Color()
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputImpedanceFileName,
                XField = (ChartSeriesDatabaseFieldDto)("Re(Z2)", "Ohm"),
                YField = (ChartSeriesDatabaseFieldDto)("Im(Z2)", "Ohm"),
                LabelFields = [label],
            },
        ];
    }

    /// <summary>
    /// Same three impedances and colors as the Nyquist series, with magnitude in Ohm against freq
    /// and no labels.
    /// </summary>
    public static UpdateChartSeriesDto[] CreateBodeZSeries(ResolvedDataViewSlotDto slot)
    {
        return
        [
            new UpdateChartSeriesDto
            {
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Auto,
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                    LineColor = ChartLineColorConstants.GetE12Color()
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputImpedanceFileName,
                XField = (ChartSeriesDatabaseFieldDto)("freq", "Hz"),
                YField = (ChartSeriesDatabaseFieldDto)("|Z12|", "Ohm"),
                LabelFields = [],
            },

            new UpdateChartSeriesDto
            {
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Auto,
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                    LineColor = ChartLineColorConstants.GetE1Color()
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputImpedanceFileName,
                XField = (ChartSeriesDatabaseFieldDto)("freq", "Hz"),
                YField = (ChartSeriesDatabaseFieldDto)("|Z1|", "Ohm"),
                LabelFields = [],
            },

            new UpdateChartSeriesDto
            {
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Auto,
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                    LineColor = ChartLineColorConstants.GetE2Color()
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputImpedanceFileName,
                XField = (ChartSeriesDatabaseFieldDto)("freq", "Hz"),
                YField = (ChartSeriesDatabaseFieldDto)("|Z2|", "Ohm"),
                LabelFields = [],
            },
        ];
    }

    /// <summary>
    /// Phase in degrees against freq for the same three impedances, again with no labels.
    /// </summary>
    public static UpdateChartSeriesDto[] CreateBodePhiSeries(ResolvedDataViewSlotDto slot)
    {
        return
        [
            new UpdateChartSeriesDto
            {
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Auto,
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                    LineColor = ChartLineColorConstants.GetE12Color()
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputImpedanceFileName,
                XField = (ChartSeriesDatabaseFieldDto)("freq", "Hz"),
                YField = (ChartSeriesDatabaseFieldDto)("phi(Z12)", "deg"),
                LabelFields = [],
            },

            new UpdateChartSeriesDto
            {
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Auto,
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                    LineColor = ChartLineColorConstants.GetE1Color()
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputImpedanceFileName,
                XField = (ChartSeriesDatabaseFieldDto)("freq", "Hz"),
                YField = (ChartSeriesDatabaseFieldDto)("phi(Z1)", "deg"),
                LabelFields = [],
            },

            new UpdateChartSeriesDto
            {
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Auto,
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                    LineColor = ChartLineColorConstants.GetE2Color()
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputImpedanceFileName,
                XField = (ChartSeriesDatabaseFieldDto)("freq", "Hz"),
                YField = (ChartSeriesDatabaseFieldDto)("phi(Z2)", "deg"),
                LabelFields = [],
            },
        ];
    }

    public static UpdateChartSeriesDto[] CreateCapacityRetentionSeries(ResolvedDataViewSlotDto slot)
    {
        // The discharge and charge capacity of each cycle, in mAh, serve as labels. The same pair
        // is used by both slippage series.
        ChartSeriesLabelDto[] labels =
        [
            new ChartSeriesLabelDto { Field = "Qd_cyc", Unit = "mAh", Format = "" },
            new ChartSeriesLabelDto { Field = "Qc_cyc", Unit = "mAh", Format = "" },
        ];

        return
        [
            new UpdateChartSeriesDto
            {
                // Y is a formula, not a column: the cycle's discharge capacity divided by what
                // GetFirstOccurrence returns for Qd_cyc, times 100. If that value is 2.0 mAh and a
                // later cycle has Qd_cyc 1.8 mAh, the point is 1.8 / 2.0 * 100 = 90 %. X is the
                // cycle column with an empty unit.
                Name = "Capacity Retention",
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Line,
                    LineColor = new ChartSeriesColorDto { R = 0, G = 126, B = 143 },
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputCyclesFileName,
                XField = (ChartSeriesDatabaseFieldDto)("cycle", ""),
                YField = new ChartSeriesFormulaFieldDto
                {
                    Formula = "Qd_cyc / GetFirstOccurrence(Qd_cyc, \"Qd_first\", 1) * 100",
                    Unit = "%"
                },
                LabelFields = labels,
            }
        ];
    }

    public static UpdateChartSeriesDto[] CreateCapacitySlippagePerCycleSeries(ResolvedDataViewSlotDto slot)
    {
        ChartSeriesLabelDto[] labels =
        [
            new ChartSeriesLabelDto { Field = "Qd_cyc", Unit = "mAh", Format = "" },
            new ChartSeriesLabelDto { Field = "Qc_cyc", Unit = "mAh", Format = "" },
        ];

        return
        [
            new UpdateChartSeriesDto
            {
                // Charge minus discharge capacity for each cycle: Qc_cyc 2.05 mAh and Qd_cyc 2.00
                // mAh give 0.05 mAh. A negative value means less was charged than discharged in
                // that cycle.
                Name = "Capacity Endpoint Slippage",
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Line,
                    LineColor = new ChartSeriesColorDto { R = 222, G = 66, B = 91 },
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputCyclesFileName,
                XField = (ChartSeriesDatabaseFieldDto)("cycle", ""),
                YField = new ChartSeriesFormulaFieldDto
                {
                    Formula = "Qc_cyc - Qd_cyc",
                    Unit = "mAh"
                },
                LabelFields = labels,
            }
        ];
    }

    public static UpdateChartSeriesDto[] CreateCapacitySlippageAccumulatedSeries(ResolvedDataViewSlotDto slot)
    {
        ChartSeriesLabelDto[] labels =
        [
            new ChartSeriesLabelDto { Field = "Qd_cyc", Unit = "mAh", Format = "" },
            new ChartSeriesLabelDto { Field = "Qc_cyc", Unit = "mAh", Format = "" },
        ];

        return
        [
            new UpdateChartSeriesDto
            {
                // Uses the same Qc_cyc - Qd_cyc expression, labels and color as the per-cycle
                // series, wrapped in Accumulate with the key "slippage"; the two series differ
                // only by that call and the name.
                Name = "Capacity Endpoint Slippage acc.",
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Line,
                    LineColor = new ChartSeriesColorDto { R = 222, G = 66, B = 91 },
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.Point,
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = OutputCyclesFileName,
                XField = (ChartSeriesDatabaseFieldDto)("cycle", ""),
                YField = new ChartSeriesFormulaFieldDto
                {
                    Formula = "Accumulate(Qc_cyc - Qd_cyc, \"slippage\")",
                    Unit = "mAh"
                },
                LabelFields = labels,
            }
        ];
    }

    public static UpdateChartSeriesDto[] CreateChargeDischargeVsCapacitySeries(ResolvedDataViewSlotDto slot)
    {
        // Only this creator checks for its source. It looks for an output named exactly
        // Output.txt, using ordinal, case-sensitive string equality. If there is none it returns
        // an empty array, so the caller's Concat adds nothing for that slot.
        ChartSourceFileDto? output = slot.Outputs.FirstOrDefault(i => i.FileName == "Output.txt");

        if (output is null)
        {
            return [];
        }

        // Voltage, current and absolute charge are attached as labels to every point of both
        // series.
        ChartSeriesLabelDto[] labels =
        [
            new ChartSeriesLabelDto { Field = "V12", Unit = "V", Format = "" },
            new ChartSeriesLabelDto { Field = "I12", Unit = "mA", Format = "" },
            new ChartSeriesLabelDto { Field = "|Qcd|", Unit = "mAh", Format = "" },
        ];

        // Divides the _Qcd_ column by the m1 input variable to give specific capacity: 0.5 mAh
        // with m1 = 0.004 yields 125 mAh/g. This one object is the XField of both series, so
        // changing it changes both.
        var xField = new ChartSeriesFormulaFieldDto
        {
            Formula = "_Qcd_/GetInputVariable(\"m1\", 1)",
            Unit = "mAh/g"
        };

        return
        [
            new UpdateChartSeriesDto
            {
                // Charge and discharge share the X formula and differ only in the sign test on
                // I12. The charge series takes V12 where I12 > 0 and 0/0 otherwise; the discharge
                // series takes V12 where I12 < 0. Rows with I12 equal to 0 fall to 0/0 in both
                // series.
                Name = "Charge Voltage",
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Line,
                    LineColor = new ChartSeriesColorDto { R = 222, G = 66, B = 91 },
                    AutoMarker = false,
                    MarkerType = ChartSeriesMarkerTypeDto.None,
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = output.FileName,
                XField = xField,
                YField = new ChartSeriesFormulaFieldDto
                {
                    Formula = "(I12 > 0) and V12 or 0/0",
                    Unit = "V"
                },
                LabelFields = labels,
            },


            new UpdateChartSeriesDto
            {
                Name = "Discharge Voltage",
                Style = new ChartSeriesStyleDto
                {
                    LineType = ChartSeriesLineTypeDto.Line,
                    LineColor = new ChartSeriesColorDto { R = 0, G = 126, B = 143 },
                    AutoMarker = true,
                    MarkerType = ChartSeriesMarkerTypeDto.None,
                },
                SourceSlotId = slot.SlotId,
                SourceFileName = output.FileName,
                XField = xField,
                YField = new ChartSeriesFormulaFieldDto
                {
                    Formula = "(I12 < 0) and V12 or 0/0",
                    Unit = "V"
                },
                LabelFields = labels,
            }
        ];
    }
}
