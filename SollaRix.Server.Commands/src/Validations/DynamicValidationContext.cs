using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Utils.Server.Validation;

namespace SollaRix.Server.Commands.Validations;

/// <summary>
/// Dynamic validation context that supports multiple entities for generic validation scenarios
/// </summary>
public class DynamicValidationContext : IValidationContext
{
    /// <summary>
    /// List of entities being validated
    /// </summary>
    public required IList<object> Entities { get; init; }
    
    /// <summary>
    /// Create context with multiple entities
    /// </summary>
    public static DynamicValidationContext FromEntities(params object[] entities)
    {
        // Copies the array into a list, so adding to Entities later does not change the caller's
        // array.
        return new DynamicValidationContext { Entities = entities.ToList() };
    }

}
