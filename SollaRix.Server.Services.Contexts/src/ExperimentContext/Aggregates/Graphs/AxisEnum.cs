/*
 * Names the two graph axes, XAxis (0) and YAxis (1).
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs;

public enum AxisEnum
{
    XAxis,
    YAxis
}
