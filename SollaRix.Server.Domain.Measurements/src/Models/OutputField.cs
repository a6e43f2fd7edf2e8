/*
 * Describes an output field by name, unit and type, each held as a plain string.
 */
namespace SollaRix.Server.Domain.Measurements.Models;

public record OutputField(
    string Name,
    string Unit,
    string Type
);
