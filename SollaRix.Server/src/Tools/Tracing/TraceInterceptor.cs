/*
 * Castle DynamicProxy interceptor that times each intercepted call and writes one console line
 * with target type, method name, elapsed milliseconds and up to four arguments. Synchronous
 * results are logged right after Proceed returns; for methods returning Task or Task<T>, the
 * returned task is replaced by a wrapper that stops the stopwatch and logs once the original task
 * completes, whether it succeeds or faults.
 */
using Castle.DynamicProxy;
using System.Diagnostics;
using System.Reflection;
using System.Text;


namespace SollaRix.Server.Tools.Tracing;

/// <summary>
/// Intercepteur IoC pour Autofac
/// </summary>
public class TraceInterceptor : IInterceptor
{
    public void Intercept(IInvocation invocation)
    {
        var stopwatch = Stopwatch.StartNew();

        // Proceed runs the real method; an async method returns its task as soon as it first
        // yields, so timing has to continue on that task.
        invocation.Proceed();

        // Gérer les méthodes qui retournent Task, Task<T>
        if (invocation.Method.ReturnType == typeof(Task))
        {
            invocation.ReturnValue = InterceptAsync((Task)invocation.ReturnValue, stopwatch, invocation);
        }
        else if (invocation.Method.ReturnType.IsGenericType &&
                 invocation.Method.ReturnType.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var resultType = invocation.Method.ReturnType.GetGenericArguments()[0];
            // T is known only at run time, so the generic wrapper is closed over it by reflection;
            // the replacement must stay a Task<T> of the same T to match the method's return type,
            // e.g. Task<int> goes through InterceptAsyncGenericAsync<int>.
            invocation.ReturnValue = typeof(TraceInterceptor)
                .GetMethod(nameof(InterceptAsyncGenericAsync), BindingFlags.Instance | BindingFlags.NonPublic)
                ?.MakeGenericMethod(resultType)
                .Invoke(this, [invocation.ReturnValue, stopwatch, invocation]);
        }
        else
        {
            // Any other return type, void included, is timed up to the return of Proceed.
            stopwatch.Stop();
            LogInvocation(stopwatch, invocation);
        }
    }

    // Pour les méthodes asynchrones sans retour (Task)
    private async Task InterceptAsync(Task task, Stopwatch stopwatch, IInvocation invocation)
    {
        try
        {
            // The finally block logs even when the awaited task throws, and the exception still
            // reaches the caller.
            await task.ConfigureAwait(false);
        }
        finally
        {
            stopwatch.Stop();
            LogInvocation(stopwatch, invocation);
        }
    }

    // Pour les méthodes asynchrones avec retour (Task<T>)
    private async Task<T> InterceptAsyncGenericAsync<T>(Task<T> task, Stopwatch stopwatch, IInvocation invocation)
    {
        try
        {
            return await task.ConfigureAwait(false);
        }
        finally
        {
            stopwatch.Stop();
            LogInvocation(stopwatch, invocation);
        }
    }

    // Méthode pour logger les infos de l'appel
    private void LogInvocation(Stopwatch stopwatch, IInvocation invocation)
    {
        var sb = new StringBuilder();
        sb.Append($"Method: {invocation.TargetType.Name}.{invocation.Method.Name}");
        sb.Append($" | Time: {stopwatch.ElapsedMilliseconds} ms");
        sb.Append(" | Parameters: ");
        // At most four arguments are printed; an array shows up to four elements and adds ", .."
        // when longer, so an int[6] holding 1 to 6 prints "[1, 2, 3, 4, ..]".
        for (int i = 0; i < Math.Min(invocation.Arguments.Length, 4); i++)
        {
            var arg = invocation.Arguments[i];
            // Si le paramètre est un tableau
            if (arg is Array array)
            {
                sb.Append("[");
                sb.Append(string.Join(", ", array.Cast<object>().Take(4))); // Limite à 4 éléments
                if (array.Length > 4) // Afficher ".." si plus de 4 éléments
                    sb.Append(", ..");
                sb.Append("]");
            }
            else
            {
                // Append(object) writes the argument's ToString, and nothing for a null argument.
                sb.Append(arg);
            }

            if (i < Math.Min(invocation.Arguments.Length, 4) - 1)
                sb.Append(", ");
        }
        Console.WriteLine(sb.ToString());
    }
}
