namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// What a command handler (IHandleCommand&lt;T&gt;) answers: whether the command succeeded, the aggregate
/// and the version it reached, and the validation findings.
/// </summary>
public class CommandResult
{
    public Guid AggregateId { get; set; }

    public long VersionNumber { get; set; }

    public bool IsSuccessful { get; set; }

    public IList<ValidationResult> ValidationResults { get; set; } = new List<ValidationResult>();
}
