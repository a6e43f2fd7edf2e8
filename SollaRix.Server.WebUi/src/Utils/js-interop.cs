/*
 * Wraps browser local storage through JavaScript functions and stores values as JSON built with
 * the application's serializer options. StoredValueWrapper binds one storage key, which can be
 * mirrored to a fallback key. InitializeAsync must run first to load the value; after that
 * SetValueAsync writes it back and ClearAsync removes it.
 */
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Utils;

public static class JsInteropExtensions
{
    public static ValueTask StoreInLocalStorageByKeyAsync(
        this IJSRuntime jsRuntime,
        string key,
        object value)
    {
        return jsRuntime.InvokeVoidAsync(
            "window.localStorageService.storeValueAsStringByKey",
            key,
            value.SerializeObjectWithApplicationOptions());
    }

    public static async ValueTask<T?> LoadFromLocalStorageByKeyAsync<T>(this IJSRuntime jsRuntime, string key)
    {
        try
        {
            var json = await jsRuntime
                .InvokeAsync<string>("window.localStorageService.loadValueAsStringByKey", key)
                .ConfigureAwait(false);
            // A key with no stored entry comes back as null and yields default without being
            // deserialized.
            if (json == null)
            {
                return default;
            }

            return json.DeserializeWithApplicationOptions<T>();
        }
        catch (Exception ex)
        {
            // Any failure, including a JavaScript call that cannot run, is logged and returned as
            // default, so it looks the same as a missing key.
            await Console.Error.WriteLineAsync($"Error deserializing from local storage key {key}. {ex.Message}")
                .ConfigureAwait(false);
            return default;
        }
    }

    public static ValueTask RemoveFromLocalStorageByKeyAsync(this IJSRuntime jsRuntime, string key)
    {
        return jsRuntime.InvokeVoidAsync(
            "window.localStorageService.removeValueByKey",
            key);
    }
}

public class StoredValueWrapper<T>
{
    private string _key;
    private string? _defaultKey;

    public T? Value { get; internal set; }

    public async ValueTask InitializeAsync(IJSRuntime jsRuntime, string[] key, T defaultValue = default,
        string? defaultKey = null)
    {
        // Segments are joined with "/" and the outer slashes are trimmed: ["grid", "orders"] gives
        // "grid/orders", and ["", "x"] gives "x".
        var keyAsString = key.JoinBy("/").Trim('/');
        // This overload takes defaultValue before defaultKey and the string overload takes them in
        // reverse, so the arguments are passed here in the string overload's order.
        await InitializeAsync(jsRuntime, keyAsString, defaultKey, defaultValue).ConfigureAwait(false);
    }

    public async ValueTask InitializeAsync(IJSRuntime jsRuntime, string key, string? defaultKey = null, T defaultValue = default)
    {
        if (key.IsNullOrWhiteSpace())
        {
            throw new InvalidOperationException("key needs a value for the local storage");
        }

        _key = key;
        _defaultKey = defaultKey;

        try
        {
            Value = await jsRuntime.LoadFromLocalStorageByKeyAsync<T>(_key).ConfigureAwait(false);
            // Default covers null and, for value types, values such as 0 or false, so a stored 0
            // also triggers the fallback lookup and can end up replaced by defaultValue.
            if (EqualityComparer<T?>.Default.Equals(Value, default) &&
                _defaultKey != null && !_defaultKey.IsNullOrWhiteSpace())
            {
                // The value for the key is not in storage, try to get it for default key if set
                Value = await jsRuntime.LoadFromLocalStorageByKeyAsync<T>(_defaultKey).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            // this can happen when starting a server prerendering process
            Console.WriteLine(e);
        }

        if (EqualityComparer<T?>.Default.Equals(Value, default))
        {
            // The value for the key is not in storage
            Value = defaultValue;
        }
    }

    public async ValueTask SetValueAsync(IJSRuntime jsRuntime, T value)
    {
        if (_key.IsNullOrWhiteSpace())
        {
            throw new InvalidOperationException("stored value wrapper is not initialized");
        }

        Value = value;

        // A non-null value is written to both keys; null removes only the main key and leaves the
        // fallback entry in place.
        if (value is not null)
        {
            await jsRuntime.StoreInLocalStorageByKeyAsync(_key, value).ConfigureAwait(false);
            // For persistence when we don't know key
            if (!_defaultKey.IsNullOrWhiteSpace())
            {
                await jsRuntime.StoreInLocalStorageByKeyAsync(_defaultKey!, value).ConfigureAwait(false);
            }
            
        }
        else
        {
            await jsRuntime.RemoveFromLocalStorageByKeyAsync(_key).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The function receives the current Value, and its result is stored through the overload
    /// above.
    /// </summary>
    public async ValueTask SetValueAsync(IJSRuntime jsRuntime, Func<T?, T?> value)
    {
        var newValue = value(Value);
        await SetValueAsync(jsRuntime, newValue).ConfigureAwait(false);
    }

    /// <summary>
    /// Meant for changing the object Value refers to; that same Value is then written back.
    /// </summary>
    public async ValueTask SetValueAsync(IJSRuntime jsRuntime, Action<T?> value)
    {
        value(Value);
        await SetValueAsync(jsRuntime, Value).ConfigureAwait(false);
    }

    public async ValueTask ClearAsync(IJSRuntime jsRuntime)
    {
        if (_key.IsNullOrWhiteSpace())
        {
            throw new InvalidOperationException("stored value wrapper is not initialized");
        }

        Value = default;

        // Only the main key is removed, so a later InitializeAsync with the same fallback key
        // loads the fallback copy again.
        await jsRuntime.RemoveFromLocalStorageByKeyAsync(_key).ConfigureAwait(false);
    }
}
