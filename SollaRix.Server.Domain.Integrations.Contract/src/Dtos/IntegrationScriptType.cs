/*
 * Kinds of integration script: Composer scripts or Lua scripts.
 */
namespace SollaRix.Server.Domain.Integrations.Contract.Dtos
{
    public enum IntegrationScriptType
    {
        Composer,
        Lua
    }
}
