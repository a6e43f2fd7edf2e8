namespace SollaRix.Server.Domain.Common.Enums;

/// <summary>
/// Display text of an enum member in one culture; a member may carry one per culture.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class EnumTranslationAttribute : Attribute
{
    public required string Culture { get; set; }

    public required string Value { get; set; }
}
