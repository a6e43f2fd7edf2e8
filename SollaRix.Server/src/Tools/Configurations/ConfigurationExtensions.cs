/*
 * Binds the configuration section named by T's ConfigurationSection attribute to a new T. It
 * throws ArgumentException when the attribute is missing or when binding yields null.
 */
using SollaRix.Server.Utils.Server.Configuration;
using Microsoft.Extensions.Configuration;

namespace SollaRix.Server.Tools.Configurations
{
    public static class ConfigurationExtensions
    {
        public static T GetSettings<T>(this IConfiguration configuration)
        {
            var attribute = (ConfigurationSectionAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ConfigurationSectionAttribute));
            if (attribute == null)
            {
                throw new ArgumentException("The type '" + typeof(T).FullName + "' does not have a [ConfigurationSection] attribute.");
            }

            var sectionName = attribute.SectionName;

            var config = configuration.GetSection(sectionName).Get<T>();
            // Get<T> returns null when the section is absent or empty, so a missing section fails
            // here instead of yielding defaults.
            if (config == null)
            {
                throw new ArgumentException("Did not find configuration section: " + sectionName);
            }

            return config;
        }
    }
}
