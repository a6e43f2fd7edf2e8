/*
 * Input or output kind of a composer field list, for queries.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public enum ComposerFieldListType
{
    Input,
    Output
}
