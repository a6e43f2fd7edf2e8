/*
 * Enumerates nine controller connection commands, from start and retry to errors and
 * disconnection.
 */
using SollaRix.Server.Contract.Connections;

namespace SollaRix.Server.PatTester.Controller;

public enum ControllerConnectionCommands
{
    Start,
    Next,
    Retry,
    Stop,
    Error,
    InvalidVersion,
    DataChannelsCreated,
    Disconnected,
    Update
}
