/*
 * Returns the alternative enum value when the condition is true, otherwise the original value.
 */
namespace SollaRix.Server.WebUi.Domains.Navigations;

public static class EnumExtensions
{
    public static TEnum Or<TEnum>(this TEnum value, TEnum alternativeValue, bool condition) where TEnum : struct, Enum
    {
        return condition ? alternativeValue : value;
    }
}
