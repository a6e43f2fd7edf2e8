namespace SollaRix.Server.Utils.Common.Mapping;

/// <summary>
/// Represents a key attribute
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class KeyAttribute : Attribute
{
}
