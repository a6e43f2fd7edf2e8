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
}
