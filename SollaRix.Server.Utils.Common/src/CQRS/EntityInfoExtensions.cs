using System.Reflection;

namespace SollaRix.Server.Utils.Common.CQRS
{
    public static class EntityInfoExtensions
    {
        /// <summary>
        /// Returns the Name of the first EntityInformationAttribute found on the runtime type,
        /// including inherited ones, or null when none is present.
        /// </summary>
        public static string? GetEntityInfoName(this object source)
        {
            return (source.GetType()
                        .GetCustomAttributes(typeof(EntityInformationAttribute), true)
                        .FirstOrDefault() as EntityInformationAttribute)?.Name;
        }
    }

    /// <summary>
    /// Attribute for annotating query result classes with entity information
    /// </summary>
    /// <remarks>
    /// By annotating query result classes with additional information, the server will be able to send back the entity type and ids, adding that information automatically to the next potential query.
    /// This may eleminate the need for an additional query.
    /// </remarks>
    public class EntityInformationAttribute : Attribute
    {
        /// <summary>
        /// Required, so every use of the attribute must set a name; this is the entity name read
        /// back by GetEntityInfoName and EntityTypeName.
        /// </summary>
        public required string Name { get; set; }
    }
}
