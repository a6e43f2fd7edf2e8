// Stand-in for the Rssdp package: the advertised root device and its UPnP description document.

using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Rssdp;

/// <summary>
/// An extra element of a device's description, e.g. &lt;ControllerName&gt;.
/// </summary>
public class SsdpDeviceProperty
{
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The vendor prefix the property belongs to. The element itself is written in the device
    /// description's namespace, where readers of the document look for it.
    /// </summary>
    public string Namespace { get; set; } = string.Empty;

    public string Value { get; set; } = string.Empty;
}

public class SsdpDevicePropertiesCollection : Collection<SsdpDeviceProperty>
{
}

/// <summary>
/// A UPnP root device as published over SSDP and described by its description document.
/// </summary>
public class SsdpRootDevice
{
    internal static readonly XNamespace DeviceNamespace = "urn:schemas-upnp-org:device-1-0";

    public string Uuid { get; set; } = string.Empty;
    public string DeviceTypeNamespace { get; set; } = "schemas-upnp-org";
    public string DeviceType { get; set; } = "Basic";
    public int DeviceVersion { get; set; } = 1;
    public string FriendlyName { get; set; } = string.Empty;
    public string Manufacturer { get; set; } = string.Empty;
    public Uri? ManufacturerUrl { get; set; }
    public string ModelDescription { get; set; } = string.Empty;
    public string ModelName { get; set; } = string.Empty;
    public string SerialNumber { get; set; } = string.Empty;
    public Uri? PresentationUrl { get; set; }

    /// <summary>
    /// Where the description document is served; sent as LOCATION.
    /// </summary>
    public Uri? Location { get; set; }

    /// <summary>
    /// Base for the relative URLs of the description; taken from the location when not set.
    /// </summary>
    public Uri? UrlBase { get; set; }

    /// <summary>
    /// How long searchers may cache the announcement (CACHE-CONTROL max-age).
    /// </summary>
    public TimeSpan CacheLifetime { get; set; } = TimeSpan.FromMinutes(30);

    public SsdpDevicePropertiesCollection CustomProperties { get; } = new();

    public string Udn => "uuid:" + Uuid;

    public string FullDeviceType => $"urn:{DeviceTypeNamespace}:device:{DeviceType}:{DeviceVersion}";

    /// <summary>
    /// The UPnP device description of this device as XML text.
    /// </summary>
    public string ToDescriptionDocument()
    {
        XElement Element(string name, object? value) => new(DeviceNamespace + name, value?.ToString() ?? string.Empty);

        var device = new XElement(DeviceNamespace + "device",
            Element("deviceType", FullDeviceType),
            Element("friendlyName", FriendlyName),
            Element("manufacturer", Manufacturer),
            Element("manufacturerURL", ManufacturerUrl),
            Element("modelDescription", ModelDescription),
            Element("modelName", ModelName),
            Element("serialNumber", SerialNumber),
            Element("UDN", Udn),
            Element("presentationURL", PresentationUrl),
            CustomProperties.Select(p => Element(p.Name, p.Value)));

        var root = new XElement(DeviceNamespace + "root",
            new XElement(DeviceNamespace + "specVersion", Element("major", 1), Element("minor", 0)),
            UrlBase is null ? null : Element("URLBase", UrlBase),
            device);

        return new XDeclaration("1.0", "utf-8", null) + Environment.NewLine + root;
    }

    /// <summary>
    /// Reads a description document; elements the description does not define become custom
    /// properties.
    /// </summary>
    internal static SsdpRootDevice FromDescriptionDocument(string xml, Uri location)
    {
        var root = XDocument.Parse(xml).Root ?? throw new FormatException("Empty description document");
        var ns = root.Name.Namespace;
        var device = root.Element(ns + "device") ?? throw new FormatException("Description without device");
        string Text(string name) => device.Element(ns + name)?.Value.Trim() ?? string.Empty;
        Uri? Url(string? text) => Uri.TryCreate(location, text, out var uri) && !string.IsNullOrWhiteSpace(text) ? uri : null;

        var result = new SsdpRootDevice
        {
            Location = location,
            UrlBase = Url(root.Element(ns + "URLBase")?.Value.Trim()) ?? new Uri(location.GetLeftPart(UriPartial.Authority)),
            FriendlyName = Text("friendlyName"),
            Manufacturer = Text("manufacturer"),
            ManufacturerUrl = Url(Text("manufacturerURL")),
            ModelDescription = Text("modelDescription"),
            ModelName = Text("modelName"),
            SerialNumber = Text("serialNumber"),
            PresentationUrl = Url(Text("presentationURL")),
            Uuid = Text("UDN").StartsWith("uuid:", StringComparison.OrdinalIgnoreCase) ? Text("UDN")[5..] : Text("UDN")
        };

        // urn:<namespace>:device:<type>:<version>
        var type = Text("deviceType").Split(':');
        if (type.Length == 5)
        {
            result.DeviceTypeNamespace = type[1];
            result.DeviceType = type[3];
            result.DeviceVersion = int.TryParse(type[4], out var version) ? version : 1;
        }

        var known = new HashSet<string>
        {
            "deviceType", "friendlyName", "manufacturer", "manufacturerURL", "modelDescription", "modelName",
            "serialNumber", "UDN", "presentationURL", "modelNumber", "modelURL", "UPC", "iconList", "serviceList",
            "deviceList"
        };
        foreach (var element in device.Elements().Where(e => !known.Contains(e.Name.LocalName)))
            result.CustomProperties.Add(new SsdpDeviceProperty { Name = element.Name.LocalName, Value = element.Value });

        return result;
    }
}
