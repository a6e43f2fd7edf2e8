namespace SollaRix.Server.Utils.Common.Mapping;

/// <summary>
/// Represents a mapping rule
/// </summary>
public class MappingRule
{
    /// <summary>
    /// Initializes a new instance of the /<see cref="MappingRule"/>
    /// </summary>
    /// <param name="propertyNames">Value for property names</param>
    public MappingRule(params string[] propertyNames)
    {
        // Array order matters: a rule matches only when this array equals the full path of
        // property names from the root, for example "Orders", "Status".
        PropertyNames = propertyNames;
    }

    /// <summary>
    /// Gets the value of the property names
    /// </summary>
    public string[] PropertyNames { get; }
}
