/*
 * Record storing an image as Base64 text; its property, unlike Electrode's, can be set again after
 * creation.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.Components.ComponentImages;

public record ComponentImage : BaseEntity
{
    public string ImageBase64 { get; set; }
}
