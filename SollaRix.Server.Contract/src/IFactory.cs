/*
 * Generic factory that builds a TInstance from a TConfig; through out and in variance an
 * IFactory<Derived, BaseConfig> can serve as an IFactory<Base, DerivedConfig>.
 */
namespace SollaRix.Server.Contract
{
    public interface IFactory<out TInstance, in TConfig>
    {
        TInstance Create(TConfig config);
    }
}
