/*
 * Describes one temperature controller from raw device strings. The constructor parses the bus and
 * device numbers, takes the serial number from the description, and builds both the Id and the
 * display string from the description and the short serial. As a record, its equality compares
 * every field, including the settable LocationId and SerialNumber, so changing either one after
 * construction changes equality and hash.
 */
using System.Text;
using NorraVio.Core.Guids;
namespace NorraVio.Hardware.HardwareCommunications;


public record TemperatureControllerTag
{
    private readonly string _toString;
    private uint _locationId;
    private readonly string _description;
    private readonly string _serialNumberShort;
    private readonly string _devPath;
    private readonly int _busNumber;
    private readonly int _deviceNumber;
    private readonly Guid _id;
    private string _serialNumber;

    public TemperatureControllerTag(string devPath, string busNumberString,
        string deviceNumberString, uint locationId, string description, string serialNumberShort)
    {
        LocationId = locationId;
        _description = description;
        _serialNumberShort = serialNumberShort;
        _devPath = devPath;
        // A bus or device string that does not parse as an int leaves that number at 0 instead of
        // throwing.
        if (int.TryParse(busNumberString, out var busNumber))
        {
            _busNumber = busNumber;
        }

        if (int.TryParse(deviceNumberString, out var deviceNumber))
        {
            _deviceNumber = deviceNumber;
        }

        // The description must split into exactly three '_' parts: "a_b_c" gives SerialNumber "c",
        // while "a_b" or "a_b_c_d" throws after the earlier fields are already set.
        var s = description.Split('_');
        if (s.Length != 3)
        {
            throw new ArgumentException("Split '_' != 3", nameof(description));
        }

        SerialNumber = s[2];
        // Id and ToString come from the same description-serialNumberShort pair, so tags built
        // from equal pairs pass equal inputs to DeterministicGuid.Create.
        var uniqueString = description + "-" + serialNumberShort;
        _id = DeterministicGuid.Create(DeterministicGuid.TemperatureControllerNameSpace, uniqueString);
        _toString = Description + "-" + SerialNumberShort;
    }

    public uint LocationId
    {
        get => _locationId;
        set => _locationId = value;
    }

    public string Description => _description;
    public string SerialNumberShort => _serialNumberShort;
    public string DevPath => _devPath;
    public int BusNumber => _busNumber;
    public int DeviceNumber => _deviceNumber;
    public Guid Id => _id;

    public string SerialNumber
    {
        get => _serialNumber;
        set => _serialNumber = value;
    }

    public override string ToString() => _toString;

    /// <summary>
    /// Replaces the record's generated member list and leaves out the cached display string.
    /// Because ToString is overridden, only derived records' generated ToString reaches this
    /// method.
    /// </summary>
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("LocationId = ");
        builder.Append(LocationId.ToString());
        builder.Append(", Description = ");
        builder.Append((object?) Description);
        builder.Append(", SerialNumberShort = ");
        builder.Append((object?) SerialNumberShort);
        builder.Append(", DevPath = ");
        builder.Append((object?) DevPath);
        builder.Append(", BusNumber = ");
        builder.Append(BusNumber.ToString());
        builder.Append(", DeviceNumber = ");
        builder.Append(DeviceNumber.ToString());
        builder.Append(", Id = ");
        builder.Append(Id.ToString());
        builder.Append(", SerialNumber = ");
        builder.Append((object?) SerialNumber);
        return true;
    }
}
