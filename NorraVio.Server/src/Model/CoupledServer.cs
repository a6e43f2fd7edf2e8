namespace NorraVio.Server.Model;

/// <summary>
/// A server that coupled with this controller; it connects again with the key it got.
/// </summary>
public sealed record CoupledServer
{
    public Guid Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Key { get; init; } = string.Empty;
}
