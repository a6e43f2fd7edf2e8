using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

/// <summary>
/// The Lua base script that composed test scripts are built on.
/// </summary>
public record ComposerBaseScript : BaseEntity
{
    public Guid ScriptId { get; set; }

    public string Content { get; set; } = string.Empty;
}
