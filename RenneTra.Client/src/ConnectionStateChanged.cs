/*
 * Connection change notice; TimeStamp defaults to local creation time, Message to empty.
 */
using System;

namespace RenneTra.Client
{
    public record ConnectionStateChanged
    {
        public bool IsConnected { get; init; }
        public DateTime TimeStamp { get; init; } = DateTime.Now;
        public string Message { get; init; } = string.Empty;
    }
}
