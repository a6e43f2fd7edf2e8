/*
 * Positional record wrapping a single string key; equality compares that key.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record CouplingDto(string Key);
