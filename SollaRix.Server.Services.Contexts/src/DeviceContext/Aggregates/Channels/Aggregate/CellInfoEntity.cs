/*
 * Plain settable data, two flags and the EepromContent string, with no logic.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

public class CellInfoEntity
{
    public bool HasPatButton { get; set; }
    public string EepromContent { get; set; }
    public bool IsAssignable { get; set; }
}
