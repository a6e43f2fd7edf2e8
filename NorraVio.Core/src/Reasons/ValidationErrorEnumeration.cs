/*
 * Validation severity levels whose default underlying values are Info 0, Warning 1 and Error 2.
 */
namespace NorraVio.Core.Reasons
{
    public enum ValidationErrorEnumeration
    {
        Info,
        Warning,
        Error
    }
}
