/*
 * Carries Bode diagram defaults: a type code, shared diagram flags and a list of X/Y field-name
 * pairs, each pair naming one plotted curve.
 */
using SollaRix.Server.Contract.Notification.Graph;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;

public class BodeDiagramOptions : IDefaultValue
{
    /// <summary>
    /// Defaults to 4 unless an initializer sets it; GraphOptions leaves it at 4.
    /// </summary>
    public int Type { get; set; } = 4;
    public DiagramOptions DiagramOptions { get; set; }
    /// <summary>
    /// Has no default, so it stays null unless an initializer fills it.
    /// </summary>
    public List<BodeAxes> AxisCombinations { get; set; }
    public class BodeAxes
    {
        public BodeAxes() {}
        public BodeAxes(string x, string y)
        {
            X = x;
            Y = y;
        }
        public string X { get; set; }
        public string Y { get; set; }
    }
}
