/*
 * Declares a contract for paged results that carry a settable long count.
 */
namespace SollaRix.Server.Domain.Measurements.Requests;

public interface IPagedResult {
    long Count { get; set; }
}
