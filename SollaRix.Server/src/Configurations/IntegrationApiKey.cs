using System;
using System.Security.Cryptography;
using System.Text;

namespace SollaRix.Server.Configurations;

/// <summary>
/// Generates tier-scoped Base64-encoded integration API keys.
/// Tiers: "r" = read, "w" = write.
/// </summary>
internal static class IntegrationApiKey
{
    private static readonly byte[] SigningKey = Encoding.UTF8.GetBytes("PLACEHOLDER_SIGNING_KEY");

    private const string ReadTier = "r";
    private const string WriteTier = "w";

    internal static string GenerateKey(string customerName, string tier)
    {
        // The payload is "name, tier"; for name "Acme" and tier "r" that gives "Acme, r". A name
        // that itself contains ", " makes the split back into name and tier ambiguous.
        var payload = customerName + ", " + tier;
        var bytes = Encoding.UTF8.GetBytes(payload);
        var hash = HMACSHA256.HashData(SigningKey, bytes);
        // Result is base64(payload) + "." + base64(32-byte HMAC-SHA256), so the hash part is
        // always 44 characters. Standard Base64 can hold '+', '/' and '=', but never '.'.
        return Convert.ToBase64String(bytes) + "." + Convert.ToBase64String(hash);
    }
    /// <summary>
    /// Checks a key made by GenerateKey: the signature must match its payload, and the tier after
    /// the last ", " says whether it is a read or a write key.
    /// </summary>
    internal static bool TryValidateKey(string key, out bool isWriteKey, out bool isReadKey)
    {
        isWriteKey = false;
        isReadKey = false;

        var parts = key.Split('.');
        if (parts.Length != 2)
            return false;

        byte[] bytes;
        byte[] hash;
        try
        {
            bytes = Convert.FromBase64String(parts[0]);
            hash = Convert.FromBase64String(parts[1]);
        }
        catch (FormatException)
        {
            return false;
        }

        if (!CryptographicOperations.FixedTimeEquals(HMACSHA256.HashData(SigningKey, bytes), hash))
            return false;

        var payload = Encoding.UTF8.GetString(bytes);
        var separator = payload.LastIndexOf(", ", StringComparison.Ordinal);
        if (separator < 0)
            return false;

        var tier = payload[(separator + 2)..];
        isWriteKey = tier == WriteTier;
        isReadKey = tier == ReadTier;
        return isWriteKey || isReadKey;
    }
}
