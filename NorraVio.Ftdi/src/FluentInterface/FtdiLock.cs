/*
 * Process-wide reader/writer lock: ReadLock wrappers let many callers run together, while
 * WriteLock wrappers run alone. Each wrapper releases the lock in finally, even when the delegate
 * throws.
 */
namespace NorraVio.Ftdi.FluentInterface;

public static class FtdiLock
{
    /// <summary>
    /// Because of NoRecursion, calling any wrapper from inside another wrapper on the same thread
    /// throws LockRecursionException instead of nesting.
    /// </summary>
    private static readonly ReaderWriterLockSlim Lock = new(LockRecursionPolicy.NoRecursion);

    public static void ReadLock(Action a)
    {
        Lock.EnterReadLock();
        try
        {
            a();
        }
        finally
        {
            Lock.ExitReadLock();
        }
    }

    public static T ReadLock<T>(Func<T> f)
    {
        Lock.EnterReadLock();
        try
        {
            return f();
        }
        finally
        {
            Lock.ExitReadLock();
        }
    }

    public static void WriteLock(Action a)
    {
        Lock.EnterWriteLock();
        try
        {
            a();
        }
        finally
        {
            Lock.ExitWriteLock();
        }
    }

    public static T WriteLock<T>(Func<T> f)
    {
        Lock.EnterWriteLock();
        try
        {
            return f();
        }
        finally
        {
            Lock.ExitWriteLock();
        }
    }
}
