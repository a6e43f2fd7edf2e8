using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SollaRix.Server.Contract.Logging;

/// <summary>
/// Finds who called a method, for log entries: e.g. a subscription records which read model
/// builder registered an event handler.
/// </summary>
public static class CallerHelper
{
    /// <summary>
    /// The type that called the method which calls GetCallingType: the first frame up the stack
    /// whose type is neither that method's type nor compiler-generated (lambdas, async state
    /// machines). Falls back to the asking method's type.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Type GetCallingType()
    {
        var frames = new StackTrace(1, false).GetFrames();
        var askingType = frames.Length > 0 ? frames[0].GetMethod()?.DeclaringType : null;
        foreach (var frame in frames.Skip(1))
        {
            var type = frame.GetMethod()?.DeclaringType;
            if (type == null || type == askingType || IsCompilerGenerated(type)) continue;
            return type;
        }

        return askingType ?? typeof(CallerHelper);
    }

    private static bool IsCompilerGenerated(Type type) =>
        type.IsDefined(typeof(CompilerGeneratedAttribute), false) || type.Name.StartsWith('<');
}
