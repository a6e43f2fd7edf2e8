/*
 * Captures one script as placed in a script execution: its type, identity, version, name,
 * description, position, template source, and both composer and Lua content. Every value is
 * init-only except the start temperature, which can be replaced after construction. Each
 * positional parameter seeds a private field that the matching explicit property exposes.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.LuaContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecutionScript(
    ScriptType ScriptType,
    Guid ScriptId,
    int ScriptVersion,
    string ScriptName,
    string ScriptDescription,
    int Position,
    ITemplateSource TemplateSource,
    ScriptExecutionScriptStartTemperature StartTemperature,
    ComposerScriptContent Composer,
    LuaScriptContent Lua) : BaseEntity
{
    /// <summary>
    /// Because these fields are readonly, the init accessors can change them only in object
    /// initializers or in with-expressions that make a copy.
    /// </summary>
    private readonly ScriptType scriptType = ScriptType;
    private readonly Guid scriptId = ScriptId;
    private readonly int scriptVersion = ScriptVersion;
    private readonly string scriptName = ScriptName;
    private readonly string scriptDescription = ScriptDescription;
    private readonly int position = Position;
    private readonly ITemplateSource templateSource = TemplateSource;
    private readonly ComposerScriptContent composer = Composer;
    private readonly LuaScriptContent lua = Lua;

    /// <summary>
    /// This field is writable because it backs the settable StartTemperature property. Like the
    /// others, it is initialized from its constructor parameter.
    /// </summary>
    private ScriptExecutionScriptStartTemperature startTemperature = StartTemperature;

    public new ScriptType ScriptType
    {
        get => this.scriptType;
        init => this.scriptType = value;
    }

    public new Guid ScriptId
    {
        get => this.scriptId;
        init => this.scriptId = value;
    }

    public new int ScriptVersion
    {
        get => this.scriptVersion;
        init => this.scriptVersion = value;
    }

    public new string ScriptName
    {
        get => this.scriptName;
        init => this.scriptName = value;
    }

    public new string ScriptDescription
    {
        get => this.scriptDescription;
        init => this.scriptDescription = value;
    }

    public new int Position
    {
        get => this.position;
        init => this.position = value;
    }

    public new ITemplateSource TemplateSource
    {
        get => this.templateSource;
        init => this.templateSource = value;
    }

    public new ComposerScriptContent Composer
    {
        get => this.composer;
        init => this.composer = value;
    }

    public new LuaScriptContent Lua
    {
        get => this.lua;
        init => this.lua = value;
    }

    /// <summary>
    /// Reassigning this changes the record's Equals and GetHashCode results, because synthesized
    /// record equality covers every instance field. Don't reassign it while the instance sits in a
    /// hash-based collection.
    /// </summary>
    public new ScriptExecutionScriptStartTemperature StartTemperature
    {
        get => this.startTemperature;
        set => this.startTemperature = value;
    }
}
