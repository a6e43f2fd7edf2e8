/*
 * Mutable script entity; its constructor sets an empty name, Lua content and a master-data target,
 * so none of these starts null.
 */
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Scripts.Scripts.Models;

public record Script : BaseEntity, IScript
{
    public Script()
    {
        Name = string.Empty;
        Content = new LuaScriptContent();
        Target = new MasterDataScriptTarget();
    }

    public string Name { get; set; }
    /// <summary>
    /// Description alone stays null until it is set.
    /// </summary>
    public string? Description { get; set; }
    public IScriptContent Content { get; set; }
    public IScriptTarget Target { get; set; }

    public bool IsBuiltin { get; set; }
}
