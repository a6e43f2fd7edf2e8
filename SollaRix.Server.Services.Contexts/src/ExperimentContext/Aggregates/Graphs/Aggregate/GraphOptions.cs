/*
 * Supplies fixed default settings for Nyquist and Bode diagrams and for the fields drawn on a
 * logarithmic axis. Each property has only a getter and is built once per GraphOptions instance by
 * its initializer, so callers cannot swap the objects, though their lists and flags stay mutable.
 * Nyquist plots real and imaginary impedance fields, while Bode pairs magnitude and phase fields
 * against freq.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;

public class GraphOptions
{
    /// <summary>
    /// Ten real and imaginary part fields share one linear, one-to-one diagram with the Y axis
    /// inverted and both zero lines shown.
    /// </summary>
    public NyquistDiagramOptions NyquistDiagramOptions { get; } = new NyquistDiagramOptions
    {
        Fields = new List<string>()
        {
            "Re(Z12)",
            "Re(Z1)",
            "Re(Z2)",
            "Re(Z1R)",
            "Re(Z2R)",
            "Im(Z12)",
            "Im(Z1)",
            "Im(Z2)",
            "Im(Z1R)",
            "Im(Z2R)",
        },
        DiagramOptions = new ()
        {
            IsOneToOne = true,
            IsXLog = false,
            IsYLog = false,     
            IsXInverted = false,
            IsYInverted = true,
            ShowYZero = true,
            ShowXZero = true
        }
    };

    /// <summary>
    /// Each pair plots a magnitude or phase field against "freq" on a logarithmic X axis and a
    /// linear Y axis with no zero lines.
    /// </summary>
    public BodeDiagramOptions BodeDiagramOptions { get; } = new ()
    {
        AxisCombinations = new List<BodeDiagramOptions.BodeAxes>()
        {
            new("freq", "|Z12|"),
            new("freq", "|Z1|"),
            new("freq", "|Z2|"),
            new("freq", "|Z1R|"),
            new("freq", "|Z2R|"),
            new("freq", "phi(Z2R)"),
            new("freq", "phi(Z1R)"),
            new("freq", "phi(Z2)"),
            new("freq", "phi(Z1)"),
            new("freq", "phi(Z12)"),
        },
        DiagramOptions = new ()
        {
            IsOneToOne = false,
            IsXLog = true,
            IsYLog = false,
            IsXInverted = false,
            IsYInverted = false,
            ShowXZero = false,
            ShowYZero = false
        }
    };
    /// <summary>
    /// Lists freq as the only logarithmic field, matching the Bode X axis, where IsXLog is true.
    /// </summary>
    public LogarithmicAxis LogarithmicAxis { get; } = new()
    {
        Fields = new List<string>()
        {
            "freq"
        }
    };
}
