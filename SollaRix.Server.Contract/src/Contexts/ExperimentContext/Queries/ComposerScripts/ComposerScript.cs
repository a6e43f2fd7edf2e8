/*
 * Query response carrying a script held as a ushort array together with its ScriptTypeEnum, both
 * set by the constructor.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ComposerScripts;

public class ComposerScript : ResponseBase
{
    public ComposerScript(Guid responseId, long versionNumber, ushort[] script, ScriptTypeEnum scriptType) : base(
        responseId, versionNumber)
    {
        Script = script;
        ScriptType = scriptType;
    }

    public ushort[] Script { get; set; }
    /// <summary>
    /// Hash, Configured and Configuration are not constructor arguments and stay null or false
    /// until assigned.
    /// </summary>
    public string Hash { get; set; }
    public bool Configured { get; set; }

    public string Configuration { get; set; }
    public ScriptTypeEnum ScriptType { get; set; }
}
