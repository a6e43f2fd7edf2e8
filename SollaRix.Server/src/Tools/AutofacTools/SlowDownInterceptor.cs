/*
 * Randomly delays intercepted calls by five seconds before letting them proceed.
 */
using System.Threading;
using Castle.DynamicProxy;

namespace SollaRix.Server.Tools.AutofacTools;

public class SlowDownInterceptor : IInterceptor
{
    private System.Random _random = new();

    public void Intercept(IInvocation invocation)
    {
        // Next(1, 50) yields 1 to 49, so roughly one call in 49 sleeps.
        if (_random.Next(1, 50) == 1)
        {
            Thread.Sleep(5000);
        }

        invocation.Proceed();
    }
}
