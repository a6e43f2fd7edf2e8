using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;

/// <summary>
/// Read model for Script projection.
/// </summary>
public class Script : ResponseBase
{
    /// <summary>
    /// Constructor for Script.
    /// </summary>
    public Script(Guid responseId, long versionNumber, string name, string description, bool isComposerScript,
        Guid graphColumnId, ScriptTypeEnum scriptType) : base(responseId, versionNumber)
    {
        // Body, Hash, IsProtected and IsComposerDefaultScript are left at their defaults (null,
        // null, false, false) and must be set after construction.
        Name = name;
        Description = description;
        IsComposerScript = isComposerScript;
        GraphColumnId = graphColumnId;
        // FieldLists starts as an empty list rather than null, so callers can add to it or iterate
        // it at once.
        FieldLists = new List<ScriptFieldList>();
        ScriptType = scriptType;
    }

    /// <summary>
    /// Script name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Actual script.
    /// </summary>
    public ushort[] Body { get; set; }

    /// <summary>
    /// Hash will be used to check if we have already a compatible script to a given TestType.
    /// </summary>
    public string Hash { get; set; }

    /// <summary>
    /// Active test state. Only protected in Use active.
    /// </summary>
    public bool IsProtected { get; set; }

    /// <summary>
    /// Script description.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Script is created inside a composer.
    /// </summary>
    public bool IsComposerScript { get; set; }

    /// <summary>
    /// Script Type.
    /// </summary>
    public ScriptTypeEnum ScriptType { get; set; }

    /// <summary>
    /// GraphColumnId of script or related composer script.
    /// </summary>
    public Guid GraphColumnId { get; set; }

    /// <summary>
    /// Is a default composer script
    /// </summary>
    public bool IsComposerDefaultScript { get; set; }

    /// <summary>
    /// FieldList of script.
    /// </summary>
    public IList<ScriptFieldList> FieldLists { get; set; }
}
