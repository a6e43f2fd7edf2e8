/*
 * Reports whether handling a stream event succeeded.
 */
namespace SollaRix.Server.Contract.Infrastructure.Streams;

public class StreamResult
{
    public bool IsSuccessful { get; set; }
}
