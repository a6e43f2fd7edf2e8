/*
 * A settable cell record whose constructor fills the id and tag, while CellType and Variant stay
 * zero until assigned.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

public class CellEntity
{
    public CellEntity(Guid cellId, string cellTag)
    {
        CellId = cellId;
        CellTag = cellTag;
    }

    public Guid CellId { get; set; }
    
    public string CellTag { get; set; }

    public int CellType { get; set; }
    
    public int Variant { get; set; }
}
