/*
 * Castle DynamicProxy interceptor that times each intercepted call and writes the elapsed
 * milliseconds to the console in colour.
 */
using System.Diagnostics;
using Castle.DynamicProxy;

namespace NorraVio.Tools;

public class PerformanceTracingInterceptor : IInterceptor
{
    public void Intercept(IInvocation invocation)
    {
        var sw = Stopwatch.StartNew();
        try
        {
            // For a method that returns a task, the timing stops once the task is returned, not
            // when it completes.
            invocation.Proceed();
        }
        finally
        {
            sw.Stop();
            Console.Write($"# Execution of {invocation.TargetType.Name}.{invocation.Method.Name} took ");
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.Write(sw.ElapsedMilliseconds);
            // The colour is set to dark gray afterwards instead of being restored to its earlier
            // value.
            Console.ForegroundColor = ConsoleColor.DarkGray;
            Console.WriteLine(" ms.");
        }
    }
}
