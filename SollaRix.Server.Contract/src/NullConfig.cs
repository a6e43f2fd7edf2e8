/*
 * Configuration type with no settings, only a parameterless constructor.
 */
namespace SollaRix.Server.Contract
{
    public class NullConfig
    {
        #region Constructor

        public NullConfig()
        {
        }
        #endregion
    }
}
