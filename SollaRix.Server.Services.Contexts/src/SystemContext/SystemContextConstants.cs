/*
 * Holds one fixed Guid, parsed once, shared as a read-only identifier.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext;

public class SystemContextConstants
{
    public static readonly Guid ClientSettingsId = Guid.Parse("008c8ac7-1619-4da8-adb8-d0d0fe71799e");
}
