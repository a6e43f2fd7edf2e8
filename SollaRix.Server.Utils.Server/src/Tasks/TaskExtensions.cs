/*
 * Wraps any value in an already completed task so it can be returned where a Task<T> is expected.
 */
using System.Threading.Tasks;

namespace SollaRix.Server.Utils.Server.Tasks;

public static class TaskExtensions
{
    public static Task<T> AsTaskAsync<T>(this T value)
    {
        return Task.FromResult(value);
    }
}
