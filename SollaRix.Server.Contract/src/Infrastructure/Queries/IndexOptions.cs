/*
 * Bundles a named index definition: its ordered field list plus unique and sparse flags, both of
 * which default to false.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries;

public class IndexOptions<T>
{
    public IndexOptions(string name, IList<IndexField<T>> indexFields)
    {
        Name = name;
        IndexFields = indexFields;
    }

    public IList<IndexField<T>> IndexFields { get; }
    public bool IsUnique { get; set; }
    public bool IsSparse { get; set; }
    public string Name { get; }
}
