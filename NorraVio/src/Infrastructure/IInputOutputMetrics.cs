/*
 * Contract for accumulating received bytes, transmitted bytes and request counts.
 */
namespace NorraVio.Infrastructure
{
    public interface IInputOutputMetrics
    {
        void AddRx(long rxBytes);
        void AddTx(long txBytes);
        void AddRequest();
    }
}
