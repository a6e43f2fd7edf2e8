/*
 * Names the ways a stream can handle a new item when it is at capacity.
 */
namespace RenneTra.Server;

public enum StreamFullMode
{
    Wait,
    DropOldest,
    DropNewest,
    DropWrite
}
