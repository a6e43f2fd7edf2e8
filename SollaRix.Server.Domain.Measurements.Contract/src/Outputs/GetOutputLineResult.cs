/*
 * Record struct DTO giving an output line as string key-value pairs; a default instance has null
 * Values.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.Outputs;

public record struct GetOutputLineResult(Dictionary<string,string> Values) : IServerDto
{
}
