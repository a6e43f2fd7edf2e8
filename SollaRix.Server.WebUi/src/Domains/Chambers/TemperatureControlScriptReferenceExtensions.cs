using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;

namespace SollaRix.Server.WebUi.Domains.Chambers;

public static class TemperatureControlScriptReferenceExtensions
{
	/// <summary>What drives the temperature controller: the name of its Lua script, or the built-in type.</summary>
	public static string GetTemperatureControllerTypeName(this ITemperatureControlScriptReferenceDto? script) => script switch
	{
		TemperatureControlScriptReferenceDto reference => reference.TemperatureControlScriptName,
		BuiltInTemperatureControlScriptReferenceDto builtIn => "Built-in " + builtIn.TemperatureControllerType,
		_ => string.Empty
	};
}
