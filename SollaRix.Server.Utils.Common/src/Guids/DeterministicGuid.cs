using System.Security.Cryptography;
using System.Text;

namespace SollaRix.Server.Utils.Common.Guids;

/// <summary>
/// Name-based ids (RFC 4122 version 5, SHA-1): the same namespace and name always give the same id.
/// </summary>
public static class DeterministicGuid
{
    /// <summary>
    /// Namespace for ids the server derives from its own names, such as file paths.
    /// </summary>
    public static readonly Guid ServerNameSpace = new("6f1c2a52-3b7e-4d0a-9c55-2b8f0d7e4a11");

    public static Guid Create(Guid nameSpace, string name)
    {
        var namespaceBytes = nameSpace.ToByteArray();
        SwapByteOrder(namespaceBytes);
        var nameBytes = Encoding.UTF8.GetBytes(name);

        var hash = SHA1.HashData([.. namespaceBytes, .. nameBytes]);

        var result = new byte[16];
        Array.Copy(hash, result, 16);
        result[6] = (byte)((result[6] & 0x0F) | 0x50);
        result[8] = (byte)((result[8] & 0x3F) | 0x80);
        SwapByteOrder(result);
        return new Guid(result);
    }

    /// <summary>
    /// Id for a name within the given namespace, or within <see cref="ServerNameSpace"/> when none
    /// is given.
    /// </summary>
    public static Guid ToDeterministicGuid(string name, Guid? nameSpace) => Create(nameSpace ?? ServerNameSpace, name);

    /// <summary>
    /// Guid.ToByteArray stores the first three fields little-endian; the RFC hashes them in network
    /// order.
    /// </summary>
    private static void SwapByteOrder(byte[] guid)
    {
        (guid[0], guid[3]) = (guid[3], guid[0]);
        (guid[1], guid[2]) = (guid[2], guid[1]);
        (guid[4], guid[5]) = (guid[5], guid[4]);
        (guid[6], guid[7]) = (guid[7], guid[6]);
    }
}
