namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// An aggregate id together with a hash of its content, e.g. a reusable test cell; compared by
/// value, so lists of them can be compared with Except or Contains.
/// </summary>
public record IdHash
{
    public Guid Id { get; set; }

    public string? Hash { get; set; }
}
