/*
 * Value-equal record struct pairing a property name with its current object.
 */
namespace SollaRix.Server.Utils.Common.Mapping;

public record struct MappingLayerInformation(string PropertyName, object CurrentObject);
