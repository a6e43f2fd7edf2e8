/*
 * Wraps an arbitrary payload with a fresh id and creation time; PipelineQueueSize carries a single
 * integer size.
 */
using System;

namespace NorraVio.Infrastructure.Pipeline
{
    public class PipelineMessage
    {
        public PipelineMessage(object payload)
        {
            Payload = payload;
        }

        /// <summary>
        /// Each instance gets a new Guid, though the public setter lets callers replace it.
        /// </summary>
        public Guid EventId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Captured at construction in local time with its offset.
        /// </summary>
        public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;

        public object Payload { get; }
    }

    public class PipelineQueueSize
    {
        public PipelineQueueSize(int size)
        {
            Size = size;
        }

        public int Size { get; }
    }
}
