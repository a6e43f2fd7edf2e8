/*
 * Attribute for classes that records a configuration section name, read back through SectionName.
 */
namespace SollaRix.Server.Utils.Server.Configuration;

[AttributeUsage(AttributeTargets.Class)]
public class ConfigurationSectionAttribute : Attribute
{
    public ConfigurationSectionAttribute(string sectionName)
    {
        SectionName = sectionName;
    }

    public string SectionName { get; }
}
