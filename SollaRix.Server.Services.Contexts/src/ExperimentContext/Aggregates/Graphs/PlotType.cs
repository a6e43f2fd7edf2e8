/*
 * Same four plot styles as PlotTypeEnum, from Auto (0) through PointAndLine (3).
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs;

public enum PlotType
{
    Auto,
    Line,
    Point,
    PointAndLine
}
