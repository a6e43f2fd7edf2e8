/*
 * Identifies a stream position by processor type, processor id and stream id. ToString gives, for
 * example, "MyProcessor-" plus the processor id as 32 hex digits, then "->" and the stream id in
 * the same form.
 */
namespace SollaRix.Server.Contract.Infrastructure.Subscriptions
{
    public class StreamPositionPrimaryKey
    {
        public StreamPositionPrimaryKey(Type processorType, Guid processorId, Guid streamId)
        {
            ProcessorType = processorType;
            ProcessorId = processorId;
            StreamId = streamId;
        }

        public Guid StreamId { get; set; }
        public Guid ProcessorId { get; set; }
        public Type ProcessorType { get; set; }

        public override string ToString()
        {
            return $"{ProcessorType.Name}-{ProcessorId:N}->{StreamId:N}";
        }
    }
}
