/*
 * Each source is a single bit: 0x01, 0x02 and 0x04.
 */
namespace SollaRix.Server.Contract.Logging;

public enum LogSource
{
    Controller  = 0x01, 
    Server      = 0x02,
    Firmware    = 0x04
}
