/*
 * Derives stream and projection names for a read model from one or more aggregate types. With a
 * single type, the read model follows that type's "$ce-" category stream directly. With several
 * types, GenerateProjection is true and GetQuery builds a projection script that links every
 * category's events into one stream.
 */
using System.Collections.ObjectModel;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public class ProjectionSettings
{
    private readonly IList<string> _aggregateNames = new List<string>();
    private readonly Type _readModelType;

    public ProjectionSettings(Type aggregateType, Type readModelType)
    {
        _readModelType = readModelType;
        _aggregateNames.Add(aggregateType.GenerateTypeName());
    }

    public ProjectionSettings(IEnumerable<Type> aggregateTypes, Type readModelType)
    {
        _readModelType = readModelType;
        foreach (var aggregateName in aggregateTypes.Select(type => type.GenerateTypeName()))
            _aggregateNames.Add(aggregateName);
        GenerateProjection = true;
    }


    public IReadOnlyList<string> AggregateName => new ReadOnlyCollection<string>(_aggregateNames);

    public bool GenerateProjection { get; }

    public string ReadModelName => _readModelType.GetFriendlyName();

    public string ProjectionName =>
        !GenerateProjection
            ? $"$ce-{_aggregateNames.First()}"
            : $"projection-{_readModelType.Name}";


    /// <summary>
    /// Example: aggregates named A and B with read model R give
    /// fromStreams(["$ce-A","$ce-B"]).when({$any: function(s, e) {linkTo("projection-R", e)} });.
    /// </summary>
    public string GetQuery()
    {
        var query = "fromStreams([<<CENames>>]).when({$any: function(s, e) {linkTo(<<ProjectionName>>, e)} });";
        var ceNames = string.Join(',', _aggregateNames.Select(item => $"\"$ce-{item}\""));

        return query.Replace("<<CENames>>", ceNames).Replace("<<ProjectionName>>", $"\"{ProjectionName}\"");
    }
}
