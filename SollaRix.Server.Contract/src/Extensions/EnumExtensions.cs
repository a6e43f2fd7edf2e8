/*
 * Gives an enum value's DescriptionAttribute text, or its ToString name when no matching field or
 * attribute exists, as with undecorated members or combined flags.
 */
using System.ComponentModel;
using System.Reflection;

namespace SollaRix.Server.Contract.Extensions
{
    public static class EnumExtensions
    {
        public static string ToDescriptionString(this Enum value)
        {
            FieldInfo? field = value.GetType()?.GetField(value.ToString());
            var attributes = (DescriptionAttribute[])field?.GetCustomAttributes(typeof(DescriptionAttribute), false);

            return attributes?.FirstOrDefault() is not { } attribute
                ? value.ToString()
                : attribute.Description;
        }
    }
}
