/*
 * Binds the configuration section named by the type's ConfigurationSectionAttribute to a new
 * instance of that type. Throws ArgumentException when the attribute is missing or the section
 * yields nothing to bind.
 */
using System;
using Microsoft.Extensions.Configuration;

namespace NorraVio.Extensions
{
    public static class ConfigurationExtensions
    {
        public static T GetSettings<T>(this IConfiguration configuration)
        {
            var attribute = Attribute.GetCustomAttribute(typeof(T), typeof(ConfigurationSectionAttribute)) as ConfigurationSectionAttribute;

            if (attribute == null)
            {
                throw new ArgumentException($"The type '{typeof(T).FullName}' does not have a [ConfigurationSection] attribute.");
            }

            var sectionName = attribute.SectionName;
            // Get<T> returns null when the section is absent or empty, which turns into the second
            // exception.
            return configuration.GetSection(sectionName).Get<T>() ??
                   throw new ArgumentException("Did not find configuration section: " + sectionName);
        }
    }
}
