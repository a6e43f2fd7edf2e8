namespace SollaRix.Server.Utils.Common.CQRS;

/// <summary>
/// Interface for commands that can be patched.
/// </summary>
public interface IPatchable
{
    /// <summary>
    /// Applies the patch's values to this command in place.
    /// </summary>
    void ApplyPatch(IPatch patch);
}
