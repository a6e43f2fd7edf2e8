/*
 * Holds the entity name that the script commands' attributes share.
 */
namespace SollaRix.Server.Domain.Scripts.Contract
{
    public class ScriptConstants
    {
        /// <summary>
        /// This must stay a const, because attribute arguments accept only compile-time constants.
        /// </summary>
        public const string ScriptEntityName = "Script";
    }
}
