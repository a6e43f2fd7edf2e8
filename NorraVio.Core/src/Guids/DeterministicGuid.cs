using System.Security.Cryptography;
using System.Text;

namespace NorraVio.Core.Guids;

/// <summary>
/// Name-based GUIDs (RFC 4122 version 5): the same namespace and name always give the same id, so
/// hardware keeps its id across restarts.
/// </summary>
public static class DeterministicGuid
{
    public static readonly Guid PatTesterNameSpace = Guid.Parse("5e1c5b1a-3f0e-4a55-9d0b-6c2f3c1a7e01");
    public static readonly Guid TemperatureControllerNameSpace = Guid.Parse("0b7d9a44-8c2e-4f6b-a1d3-2e9f5c6b8d02");

    public static Guid Create(Guid nameSpace, string name)
    {
        var namespaceBytes = nameSpace.ToByteArray(true);
        var nameBytes = Encoding.UTF8.GetBytes(name);
        var hash = SHA1.HashData([.. namespaceBytes, .. nameBytes]);

        var bytes = hash[..16];
        bytes[6] = (byte)((bytes[6] & 0x0F) | 0x50);
        bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);
        return new Guid(bytes, true);
    }
}
