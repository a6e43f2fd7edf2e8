/*
 * Numbers the kinds of default values from 0 to 8, covering line colors, diagram options, plot
 * types, axis settings and impedance grouping.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;

public enum DefaultValueType
{
    LineColor12 = 0,
    LineColor1 = 1,
    LineColor2 = 2,
    NyquistDiagramOptions = 3,
    BodeDiagramOptions = 4,
    PlotTypes = 5,
    LogarithmicAxis = 6,
    SortedAxis = 7,
    ImpedanceGroup = 8
}
