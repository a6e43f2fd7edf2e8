namespace SollaRix.Server.Utils.Common.Mapping;

/// <summary>
/// Represents a ignore for mapping attribute
/// </summary>
public class IgnoreForMappingAttribute : Attribute
{
}
