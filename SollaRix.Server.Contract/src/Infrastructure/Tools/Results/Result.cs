/*
 * Immutable result triple whose error state depends only on Exception, so a set ErrorReason
 * without an Exception still reads as success.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Tools.Results
{
    public readonly record struct Result<T>(
        string ErrorReason,
        Exception Exception,
        T Value)
    {
        public bool HasError => Exception != null;
    }
}
