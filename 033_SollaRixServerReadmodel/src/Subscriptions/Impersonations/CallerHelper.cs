using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SollaRix.Server.Readmodel.Subscriptions.Impersonations;

/// <summary>
/// Names the class on whose behalf the subscriptions of this assembly are called.
/// </summary>
public static class CallerHelper
{
    /// <summary>
    /// The first type on the call stack outside this assembly (for the compiler's nested state
    /// machine and closure classes, the class that holds them).
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Type GetCallingType()
    {
        var ownAssembly = typeof(CallerHelper).Assembly;
        foreach (var frame in new StackTrace(1, false).GetFrames())
        {
            var type = frame.GetMethod()?.DeclaringType;
            if (type == null || type.Assembly == ownAssembly) continue;
            while (type.DeclaringType != null && type.Name.StartsWith('<')) type = type.DeclaringType;
            return type;
        }

        return typeof(CallerHelper);
    }
}
