namespace SollaRix.Server.Utils.Common.Mapping;

/// <summary>
/// Represents a mapping context
/// </summary>
public class MappingContext
{
    /// <summary>
    /// Gets the value of the mapping stack
    /// </summary>
    public Stack<MappingLayerInformation> MappingStack { get; } = new();

    /// <summary>
    /// Gets or sets the value of the rules
    /// </summary>
    public IList<MappingRule> Rules { get; set; } = new List<MappingRule>();

    /// <summary>
    /// Gets the value of the results
    /// </summary>
    public IList<RuleTriggeredResult> Results { get; } = new List<RuleTriggeredResult>();

    /// <summary>
    /// Gets or sets a value indicating whether check rules
    /// </summary>
    public bool CheckRules { get; set; } = true;
}
