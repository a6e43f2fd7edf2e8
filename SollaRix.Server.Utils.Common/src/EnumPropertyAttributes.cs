namespace SollaRix.Server.Utils.Common;

/// <summary>
/// Names the type of the values that the members of an enum carry in their EnumPropertyValue attributes.
/// </summary>
[AttributeUsage(AttributeTargets.Enum)]
public class EnumPropertyTypeAttribute(Type type) : Attribute
{
    public Type Type { get; } = type;
}

/// <summary>
/// The value an enum member stands for, of the type its enum names in EnumPropertyType.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumPropertyValueAttribute(object value) : Attribute
{
    public object Value { get; } = value;
}
