/*
 * Contract exposing a settable export path as its only member.
 */
namespace SollaRix.Server.Domain.Systems.Exports;

public interface IExportSettings
{
    public string Path { get; set; }
}
