/*
 * Carries one pause flag; Default is zero-initialized, so ShouldPause is false.
 */
namespace SollaRix.Server.Contract.Connections.Query
{
    public struct DispatchResult
    {
        public static readonly DispatchResult Default = new();

        public bool ShouldPause { get; set; }
    }
}
