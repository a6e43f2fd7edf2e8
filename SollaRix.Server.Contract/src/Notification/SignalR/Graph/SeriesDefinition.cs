/*
 * Describes one graph series: the field list it draws from, the X and Y field ids with axis names
 * and units, a plot type and extra attribute fields.
 */
using SollaRix.Server.Contract.Notification.Graph;
using Newtonsoft.Json;

namespace SollaRix.Server.Contract.Notification.SignalR.Graph;

public class SeriesDefinition
{
    public Guid SeriesId { get; set; }
    public string? SeriesName { get; set; }
    public Guid FieldListId { get; set; }
    public Guid XFieldId { get; set; }
    public string? XAxisName { get; set; }
    public string? XAxisUnit { get; set; }
    public Guid YFieldId { get; set; }
    public string? YAxisName { get; set; }
    public string? YAxisUnit { get; set; }
    public PlotType PlotType { get; set; }
    /// <summary>
    /// Starts as an empty list, so a newly constructed instance has no null here.
    /// </summary>
    public IList<Guid> AttributeFieldIds { get; set; } = new List<Guid>();
}
