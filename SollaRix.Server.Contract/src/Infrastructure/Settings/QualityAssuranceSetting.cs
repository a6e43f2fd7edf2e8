/*
 * Holds one flag, Enabled, that switches quality assurance on or off.
 */
namespace SollaRix.Server.Contract.Infrastructure.Settings
{
    public class QualityAssuranceSetting
    {
        public bool Enabled { get; set; }
    }
}
