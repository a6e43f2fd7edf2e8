/*
 * Converts temperature control scripts and their temperature-range settings between the domain
 * model and the transfer objects, in both directions. The script converters copy each field one to
 * one and pass the nested Settings through the matching settings converter, so the two pairs
 * depend on each other. No validation or defaulting happens on the way in either direction.
 */
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Domain.Chambers.Models;

namespace SollaRix.Server.Domain.Chambers.ChamberControlScripts;

public static class ChamberControlScriptDtoMappingExtension
{
    /// <summary>
    /// Id, name, description, Lua source and builtin flag are copied as they are, and only Settings
    /// needs its own conversion. A property added to either type needs a line here and one in the
    /// ToModel below.
    /// </summary>
    public static TemperatureControlScriptDto ToDto(this TemperatureControlScript script)
    {
        return new TemperatureControlScriptDto
        {
            Id = script.Id,
            Name = script.Name,
            Description = script.Description,
            Lua = script.Lua,
            Settings = script.Settings.ToDto(),
            IsBuiltin = script.IsBuiltin
        };
    }

    public static TemperatureControllerScriptSettingsDto ToDto(this TemperatureControllerScriptSettings settings)
    {
        return new TemperatureControllerScriptSettingsDto
        {
            MinTemperature = settings.MinTemperature,
            MaxTemperature = settings.MaxTemperature,
            MaxSpecifiedTemperature = settings.MaxSpecifiedTemperature,
            MinSpecifiedTemperature = settings.MinSpecifiedTemperature
        };
    }

    /// <summary>
    /// Inverse of the settings ToDto. The assignments are in a different order, but each property
    /// still maps to the property of the same name.
    /// </summary>
    public static TemperatureControllerScriptSettings ToModel(this TemperatureControllerScriptSettingsDto settings)
    {
        return new TemperatureControllerScriptSettings
        {
            MinTemperature = settings.MinTemperature,
            MaxTemperature = settings.MaxTemperature,
            MinSpecifiedTemperature = settings.MinSpecifiedTemperature,
            MaxSpecifiedTemperature = settings.MaxSpecifiedTemperature
        };
    }

    public static TemperatureControlScript ToModel(this TemperatureControlScriptDto script)
    {
        return new TemperatureControlScript
        {
            Id = script.Id,
            Name = script.Name,
            Description = script.Description,
            Lua = script.Lua,
            Settings = script.Settings.ToModel(),
            IsBuiltin = script.IsBuiltin
        };
    }
}
