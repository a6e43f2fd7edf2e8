using System;

namespace RenneTra.Shared;

/// <summary>
/// Builds a <typeparamref name="T"/> from its configuration. The result is lazy: nothing is built
/// until <see cref="Lazy{T}.Value"/> is first read.
/// </summary>
public interface IFactory<T, in TConfig>
{
    Lazy<T> Create(TConfig config);
}
