/*
 * Pairs an identifier and unit with Lua code held as a plain string.
 */
namespace SollaRix.Server.Domain.Measurements.Contract;

public record StreamTransformation(string Identifier, string LuaCode, string Unit);
