/*
 * Underlying values run from 0 (Verbose) to 5 (Fatal) in declaration order, so numeric comparisons
 * follow that order.
 */
namespace NorraVio.Server.Messages;

public enum LogLevel { Verbose, Debug, Information, Warning, Error, Fatal }
