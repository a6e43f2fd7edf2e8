namespace SollaRix.Server.Utils.Common.Hubs;

/// <summary>
/// Turns an entity the server hub sends into the model a client view works with.
/// </summary>
public interface IClientMapping<in TModel, out TViewModel>
{
    TViewModel Map(TModel model);
}
