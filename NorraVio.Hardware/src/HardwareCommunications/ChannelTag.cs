/*
 * Parses a device description such as "PAM32_V23_A0009 A" into tester type, version, serial number
 * and channel letter, and rejects any description of another shape with ArgumentException. Bus and
 * device numbers are parsed leniently. A Guid Id is derived from the description and short serial
 * and drives equality, hashing and the stream name, while ToString returns a string built once in
 * the constructor.
 */
using NorraVio.Core.Guids;
using NorraVio.Hardware.Extensions;

namespace NorraVio.Hardware.HardwareCommunications;

public class ChannelTag : IEquatable<ChannelTag>
{
    private readonly string _toString;

    public ChannelTag(string path, string busNumberString, string deviceNumberString, uint locationId, string description,
        string serialNumberShort)
    {
        LocationId = locationId;
        Description = description;
        SerialNumberShort = serialNumberShort;
        Path = path;

        // path is like 4:0:1:4 or 4:7.9, busnumber = 4, devicenumber = 0 OR 7
        if (int.TryParse(busNumberString, out int busNumber))
        {
            // An unparsable bus or device string leaves the property at 0 instead of throwing.
            BusNumber = busNumber;
        }

        if (int.TryParse(deviceNumberString, out int deviceNumber))
        {
            DeviceNumber = deviceNumber;
        }

        // Exactly one space is required; "PAM32_V23_A0011 D" gives ["PAM32_V23_A0011", "D"]. A
        // null description throws NullReferenceException here.
        var parts = description.Split(' ');

        // Description is like PAM32_V23_A0009 A or PAM32_V23_A0011 D
        if (parts.Length != 2)
        {
            throw new ArgumentException("Split ' ' != 2", nameof(description));
        }

        ChannelOnFtdi = parts[1];
        // "PAM32_V23_A0009" splits into type "PAM32", version "V23" and serial "A0009".
        var spSerial = parts[0].Split('_');

        if (spSerial.Length != 3)
        {
            throw new ArgumentException("Split '_' != 3", nameof(description));
        }

        TesterType = spSerial[0];
        TesterVersion = spSerial[1];
        TesterSerialNumber = spSerial[2];
        var descriptionAndSerial = $"{description}-{serialNumberShort}";
        // Only description and short serial feed the Id, so LocationId, Path and bus numbers never
        // affect equality.
        Id = DeterministicGuid.Create(DeterministicGuid.PatTesterNameSpace, descriptionAndSerial);
        // Format "N" gives 32 hex digits with no hyphens.
        StreamName = Id.ToString("N");
        _toString = $"{Description}-{SerialNumberShort}";
    }

    /// <summary>
    /// True only on channel "D", and then only if IsXController holds or the short serial is "5".
    /// </summary>
    public bool IsMainBoard => ChannelOnFtdi == "D" && (this.IsXController() || SerialNumberShort == "5");
    public uint LocationId { get; set; }
    public string Description { get; }
    public string SerialNumberShort { get; }
    public int NumberOfDeviceOnFtdi { get; set; }
    public string Path { get; }
    public int BusNumber { get; }
    public int DeviceNumber { get; }
    public Guid Id { get; }
    public string TesterType { get; }
    public string TesterVersion { get; }
    public string TesterSerialNumber { get; }
    public string StreamName { get; }
    public string ChannelOnFtdi { get; }

    public bool Equals(ChannelTag other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Id == other.Id;
    }

    public override bool Equals(object obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The exact type check keeps a subclass instance from equalling a plain ChannelTag with
        // the same Id.
        return obj.GetType() == GetType() && Equals((ChannelTag)obj);
    }

    public override int GetHashCode() => Id.GetHashCode();
    /// <summary>
    /// Static object.Equals returns true for two nulls and false for one, then calls the override.
    /// </summary>
    public static bool operator ==(ChannelTag left, ChannelTag right) => Equals(left, right);
    public static bool operator !=(ChannelTag left, ChannelTag right) => !Equals(left, right);
    public override string ToString() => _toString;
}
