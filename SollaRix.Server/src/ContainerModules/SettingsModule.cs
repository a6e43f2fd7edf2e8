using Autofac;
using Microsoft.Extensions.Configuration;
using SollaRix.Server.Contract.Infrastructure.Import;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Tools;

namespace SollaRix.Server.ContainerModules;

/// <summary>
/// Settings the event-sourced services take that CommonModule does not bind, each from its own
/// section, and what they switch.
/// </summary>
public class SettingsModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        var qualityAssurance = Bind<QualityAssuranceSetting>("QualityAssurance");
        builder.RegisterInstance(qualityAssurance);
        // The custom scripts of the quality assurance are read from disk only when it is enabled.
        if (qualityAssurance.Enabled)
            builder.RegisterType<QsCustomScriptReader>().As<IQsCustomScriptReader>().SingleInstance();
        else
            builder.RegisterType<QsCustomScriptDummyReader>().As<IQsCustomScriptReader>().SingleInstance();
    }

    private static T Bind<T>(string section) where T : new()
    {
        var settings = new T();
        App.Configuration.GetSection(section).Bind(settings);
        return settings;
    }
}
