/*
 * Positional record that describes one field by its id, name, unit and field type.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;

public record AttributeField(
    Guid FieldId,
    string Name,
    string Unit,
    FieldTypeEnum FieldType
);
