/*
 * Names the configuration section that GetSettings binds a settings class from.
 */
using System;

namespace NorraVio.Extensions
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigurationSectionAttribute : Attribute
    {
        public ConfigurationSectionAttribute(string sectionName)
        {
            SectionName = sectionName;
        }

        public string SectionName { get; }
    }
}
