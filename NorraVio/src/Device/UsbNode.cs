/*
 * Holds one node's serial number, description and location id, all set at construction and
 * read-only afterwards.
 */
namespace NorraVio.Device;

public class UsbNode
{
    public UsbNode(string serialNumber, string description, uint locationId)
    {
        SerialNumber = serialNumber;
        Description = description;
        LocationId = locationId;
    }

    public string SerialNumber { get; }

    public string Description { get; }
    public uint LocationId { get; }
}
