/*
 * Thrown while a long-running query's result is still being computed in the background.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class StillProcessingException : Exception
{

}
