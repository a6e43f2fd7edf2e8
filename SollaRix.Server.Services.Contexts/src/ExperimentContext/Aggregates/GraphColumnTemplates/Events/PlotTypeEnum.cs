/*
 * Four plot styles, Auto (0) through PointAndLine (3); Graphs.PlotType declares the same members.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

public enum PlotTypeEnum
{
    Auto,
    Line,
    Point,
    PointAndLine
}
