/*
 * Four-part version number; as a class, instances compare by reference, not by value.
 */
namespace SollaRix.Server.Domain.Common.Contract.Versions;

public class InternalVersion
{
    public int Major { get; set; }

    public int Minor { get; set; }

    public int Build { get; set; }

    public int Revision { get; set; }
}
