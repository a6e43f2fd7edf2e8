/*
 * Pairs a struct, IConvertible sort field with an Up direction flag.
 */
namespace SollaRix.Server.Utils.Common.CQRS;

public sealed record SortOrder<T>(T Field, bool Up) where T : struct, IConvertible;
