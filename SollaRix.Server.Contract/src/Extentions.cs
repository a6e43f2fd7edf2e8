/*
 * Gathers stateless extension helpers used across the server contract. They cover Rx operators
 * that pair or buffer stream values, in-memory paging and sorting over a read-model reader, and
 * FluentValidation rule setup that derives error codes. They also turn commands and aggregates
 * into results, log entries, exceptions and HTTP status codes, and hash, compress and edit Lua
 * step scripts. The helpers share no state except two compiled regular expressions, so any of them
 * can be called on its own and in any order.
 */
using System.IO.Compression;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Tools;
using FluentValidation;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.CircuitBreaker;
using Polly.Retry;

namespace SollaRix.Server.Contract;

public static class Extentions
{
    /// <summary>
    /// Emits one pair per source value, built from the new value and the Current of the previous
    /// pair. The first pair is seeded from initialValue, so the first emission pairs the first
    /// value with initialValue (default when not given).
    /// </summary>
    public static IObservable<SortedPair<TSource>> CombineWithPrevious<TSource>(
        this IObservable<TSource> source,
        TSource initialValue = default!) =>
        source.Scan(
            SortedPair.Create(initialValue, initialValue),
            (acc, current) => SortedPair.Create(current, acc.Current));

    /// <summary>
    /// Same pairing as the overload above, with each pair then projected through resultSelector.
    /// </summary>
    public static IObservable<TResult> CombineWithPrevious<TSource, TResult>(
        this IObservable<TSource> source,
        Func<SortedPair<TSource>, TResult> resultSelector,
        TSource initialValue = default!)
    {
        var seed = SortedPair.Create(initialValue, initialValue);
        return source.Scan(seed, (acc, current) => SortedPair.Create(current, acc.Current))
            .Select(resultSelector);
    }


    /// <summary>
    /// Uses a predicate that matches every item, so all items of the reader are counted and paged.
    /// </summary>
    public static Task<PagedQueryResponse<T>> GetResponseAsync<T, TKey>(
        this IReadModelReader<T> reader,
        GetFilteredQuery query,
        Expression<Func<T, TKey>> orderBy,
        CancellationToken token)
        where T : IResponse =>
        GetResponseAsync(reader, query, orderBy, _ => true, token);

    public static Task<PagedQueryResponse<T>> GetResponseAsync<T, TKey>(
        this IReadModelReader<T> reader,
        GetFilteredQuery query,
        Expression<Func<T, TKey>>? orderBy,
        Expression<Func<T, TKey>>? orderThenBy,
        CancellationToken token) where T : IResponse =>
        GetResponseAsync(reader, query, orderBy, orderThenBy, _ => true, token);

    /// <summary>
    /// Passes null for the secondary ordering, so results are sorted by orderBy alone.
    /// </summary>
    public static Task<PagedQueryResponse<T>> GetResponseAsync<T, TKey>(
        this IReadModelReader<T> reader,
        GetFilteredQuery query,
        Expression<Func<T, TKey>>? orderBy,
        Expression<Func<T, bool>> predicate,
        CancellationToken token)
        where T : IResponse =>
        GetResponseAsync(reader, query, orderBy, null, predicate, token);

    /// <summary>
    /// Both expressions are wrapped as ascending sorts; pass QuerySorting values to the overload
    /// below for descending order.
    /// </summary>
    public static Task<PagedQueryResponse<T>> GetResponseAsync<T, TKey>(
        this IReadModelReader<T> reader,
        GetFilteredQuery query,
        Expression<Func<T, TKey>> orderBy,
        Expression<Func<T, TKey>>? orderThenBy,
        Expression<Func<T, bool>> predicate,
        CancellationToken token)
        where T : IResponse
    {
        var order = orderThenBy is not null
            ? new QuerySorting<T, TKey>
            { Expression = orderThenBy, OrderEnum = OrderEnum.Ascending }
            : null;

        return GetResponseAsync(
            reader,
            query,
            new QuerySorting<T, TKey> { Expression = orderBy, OrderEnum = OrderEnum.Ascending },
            order,
            predicate,
            token);
    }

    public static Task<PagedQueryResponse<T>> GetResponseAsync<T, TKey>(
        this IReadModelReader<T> reader,
        GetFilteredQuery query,
        QuerySorting<T, TKey> orderBy,
        Expression<Func<T, bool>> predicate,
        CancellationToken token) where T : IResponse =>
        GetResponseAsync(reader, query, orderBy, null, predicate, token);


    /// <summary>
    /// All other GetResponseAsync overloads end here. It pages the filtered, sorted items of
    /// reader.Get() and completes synchronously through Task.FromResult.
    /// </summary>
    public static Task<PagedQueryResponse<T>> GetResponseAsync<T, TKey>(
        this IReadModelReader<T> reader,
        GetFilteredQuery query,
        QuerySorting<T, TKey> orderBy,
        QuerySorting<T, TKey>? orderThenBy,
        Expression<Func<T, bool>> predicate,
        CancellationToken token)
        where T : IResponse
    {
        // Writes the defaults back into the caller's query object, so the returned page and the
        // query both show 100 and 1 when zeros were sent.
        query.PageSize = query.PageSize is 0 ? 100 : query.PageSize;
        query.PageNumber = query.PageNumber is 0 ? 1 : query.PageNumber;
        // The count runs as its own query on reader.Get(), separate from the sorted page query,
        // and uses the same predicate so TotalResults matches the filter.
        var count = reader.Get().Count(predicate);
        // Rounds up: 250 items at PageSize 100 give 2.5, so 3 pages. Zero items give 0 pages.
        var totalPages = (int)Math.Ceiling((double)count / query.PageSize);

        // Page numbers are 1-based: page 3 at size 100 skips 200 items and takes the last 50 of
        // 250. A page past the last one returns an empty list.
        var skip = query.PageSize * (query.PageNumber - 1);
        var values =
            (orderBy.OrderEnum is OrderEnum.Ascending
                ? reader.Get().Where(predicate).OrderBy(orderBy.Expression)
                : reader.Get().Where(predicate).OrderByDescending(orderBy.Expression));
        // The secondary order only breaks ties left by the primary order.
        if (orderThenBy is not null)
        {
            values = orderThenBy.OrderEnum is OrderEnum.Ascending
                ? values.ThenBy(orderThenBy.Expression)
                : values.ThenByDescending(orderThenBy.Expression);
        }

        var take = values.Skip(skip).Take(query.PageSize);
        return Task.FromResult(new PagedQueryResponse<T>
        {
            PageSize = query.PageSize,
            PageNumber = query.PageNumber,
            TotalPages = totalPages,
            TotalResults = count,
            Responses = take.ToList()
        });
    }

    /// <summary>
    /// Appends the salt to the input, hashes the UTF-8 bytes with SHA-512 and returns 128 uppercase
    /// hex digits. A null or empty input throws; a null salt adds nothing to the text.
    /// </summary>
    public static string GetSaltedHash(this string stringToHash, string salt)
    {
        if (string.IsNullOrEmpty(stringToHash))
        {
            throw new ArgumentException("String to Hash can not be Empty.", stringToHash);
        }

        using var sha512 = SHA512.Create();
        var newSaltString = stringToHash + salt;
        var bytes = Encoding.UTF8.GetBytes(newSaltString);
        return BitConverter.ToString(sha512.ComputeHash(bytes)).Replace("-", string.Empty);
    }

    /// <summary>
    /// Marks the rule as an error and sets the error code through Configure.
    /// </summary>
    public static void BuildWithError<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule)
    {
        rule.WithSeverity(Severity.Error);
        rule.Configure(validationRule =>
        {
            var names = validationRule.Components.Select(item => item.Validator.GetType().Name);
            var error = string.Join("_", names);
            // The code is the property name followed by the type names of the validators of the
            // components added so far, joined by "_". A property Name with components of types A and B gives
            // "Name_A_B". Only the current (last added) component gets this code, so call this
            // after the validators.
            validationRule.Current.ErrorCode = (validationRule.PropertyName ?? "Null") + "_" + error;
        });
    }

    /// <summary>
    /// Sets the display name from the instance before building the derived error code.
    /// </summary>
    public static void BuildWithError<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule,
        Func<T, string> withPropertyName)
    {
        rule.WithName(withPropertyName);
        rule.BuildWithError();
    }

    /// <summary>
    /// An error with the given code, e.g. BuildWithError("channelNameLength").
    /// </summary>
    public static void BuildWithError<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, string errorCode)
    {
        // Uses the given code as is, with no property or validator names added.
        rule.WithSeverity(Severity.Error).WithErrorCode(errorCode);
    }

    /// <summary>
    /// Derives the code the same way as BuildWithError but marks the rule as a warning.
    /// </summary>
    public static void BuildWithWarning<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule)
    {
        rule.WithSeverity(Severity.Warning);
        rule.Configure(validationRule =>
        {
            var names = validationRule.Components.Select(item => item.Validator.GetType().Name);
            var error = string.Join("_", names);
            validationRule.Current.ErrorCode = (validationRule.PropertyName ?? "Null") + "_" + error;
        });
    }

    public static void BuildWithWarning<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule,
        Func<T, string> withPropertyName)
    {
        rule.WithName(withPropertyName);
        rule.BuildWithWarning();
    }

    /// <summary>
    /// Derives the code the same way as BuildWithError but marks the rule as info.
    /// </summary>
    public static void BuildWithInfo<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule)
    {
        rule.WithSeverity(Severity.Info);
        rule.Configure(validationRule =>
        {
            var names = validationRule.Components.Select(item => item.Validator.GetType().Name);
            var error = string.Join("_", names);
            validationRule.Current.ErrorCode = (validationRule.PropertyName ?? "Null") + "_" + error;
        });
    }

    public static void BuildWithInfo<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule,
        Func<T, string> withPropertyName)
    {
        rule.WithName(withPropertyName);
        rule.BuildWithInfo();
    }

    /// <summary>
    /// Uses the simple name, so a generic type keeps its arity suffix, for example "list`1".
    /// </summary>
    public static string GenerateTypeName(this Type type) => type.Name.ToLower();

    /// <summary>
    /// Keys on the compile-time type T, not the runtime type, together with the command's
    /// aggregate, version and correlation ids.
    /// </summary>
    public static CacheKey ToCacheKey<T>(this T command) where T : ICommand =>
        new(typeof(T).FullName!, command.AggregateId, command.VersionNumber, command.CorrelationId);

    /// <summary>
    /// Query keys use the runtime type name, with Guid.Empty and version 0 as fixed parts, so they
    /// differ only by type and correlation id.
    /// </summary>
    public static CacheKey ToQueryCacheKey(this IQuery query) => new(query.GetType().FullName!, Guid.Empty, 0, query.CorrelationId);

    public static CommandResult ToUnsuccessfulCommandResult(this ICommand command, ILogger logger, Guid aggregateId = default)
    {
        // An empty Guid argument falls back to the command's own aggregate id.
        var aggregate = aggregateId == default ? command.AggregateId : aggregateId;
        // Only Error-severity entries go into the log text, while the returned result carries
        // every validation entry of the command.
        logger.LogWarning(
            "CommandName: {Name}, AggregateId: {AggregateId}, VersionNumber: {VersionNumber}, Errors: {Errors}, Command:{@Command}",
            command.GetType().GetFriendlyName(), aggregate, command.VersionNumber,
            string.Join(",",
                command.ValidationResult
                    .Where(item => item.Severity == ValidationErrorEnumeration.Error)
                    .Select(item => item.ErrorCode + "-" + item.ErrorMessage)),
            command);
        return new CommandResult
        {
            AggregateId = aggregate,
            VersionNumber = command.VersionNumber,
            IsSuccessful = false,
            ValidationResults = command.ValidationResult.ToList()
        };
    }

    /// <summary>
    /// Logs the FluentValidation errors of Error severity and returns every failure converted by
    /// ToValidationResult.
    /// </summary>
    public static CommandResult ToUnsuccessfulCommandResult(this FluentValidation.Results.ValidationResult result, ICommand command,
        ILogger logger)
    {
        logger.LogWarning(
            "CommandName: {Name}, AggregateId: {AggregateId}, VersionNumber: {VersionNumber}, Errors: {Errors}, Command:{@Command}",
            command.GetType().GetFriendlyName(), command.AggregateId, command.VersionNumber,
            string.Join(",",
                result.Errors.Where(item => item.Severity == Severity.Error)
                    .Select(item => item.ErrorCode + "-" + item.ErrorMessage)), command);
        return new CommandResult
        {
            AggregateId = command.AggregateId,
            VersionNumber = command.VersionNumber,
            IsSuccessful = false,
            ValidationResults = result.Errors.Select(item => item.ToValidationResult()).ToList()
        };
    }

    public static void LogUnsuccessfulCommandResult(this CommandResult result, ICommand command, ILogger logger)
    {
        var separator = ",";
        // Logs both errors and warnings as "code-message" joined by commas; a null
        // ValidationResults list gives an empty string.
        var errors = string.Join(separator,
            result.ValidationResults?.Where(item => item.Severity is ValidationErrorEnumeration.Error or ValidationErrorEnumeration.Warning)
                .Select(item => item.ErrorCode + "-" + item.ErrorMessage) ?? Array.Empty<string>());
        logger.LogWarning(
            "CommandName: {CommandName}, AggregateId: {AggregateId}, VersionNumber: {VersionNumber}, Errors: {Errors}, Command: {@Command}",
            command.GetType().Name, result.AggregateId, result.VersionNumber,
            errors, command);
    }

    /// <summary>
    /// Joins the messages of all validation results, whatever their severity.
    /// </summary>
    public static Exception ToException(this CommandResult result, string commandName) =>
        new($"Processing {commandName}, AggregateId: {result.AggregateId}, " +
            $"VersionNumber: {result.VersionNumber}, " +
            $"was not successful -> {string.Join(",", result.ValidationResults.Select(item => item.ErrorMessage))}");
    
    /// <summary>
    /// The message is built from each exception in the result, converted through
    /// ToValidationFailure and ToValidationResult, with the messages joined by commas.
    /// </summary>
    public static Exception ToCopyAsyncException(this PersistanceResult result, string aggregateName, Guid sourceId,
        Guid duplicateId) =>
        throw new Exception($"CopyAsync of {aggregateName} {sourceId} to {duplicateId} was not successful -> " +
                            $"{string.Join(",", result.Exceptions.Select(item => item.ToValidationFailure().ToValidationResult().ErrorMessage!))}");

    /// <summary>
    /// A successful aggregate maps to 200. Otherwise any ConcurrencyException gives 409, and every
    /// other failure gives 400.
    /// </summary>
    public static System.Net.HttpStatusCode ToHttpStatusCode(this AggregateBase aggregate) =>
        aggregate.IsSuccessful
            ? System.Net.HttpStatusCode.OK
            : aggregate.Exceptions.OfType<ConcurrencyException>().Any()
                ? System.Net.HttpStatusCode.Conflict
                : System.Net.HttpStatusCode.BadRequest;

    /// <summary>
    /// Hashes the ASCII bytes with SHA-256 into 64 uppercase hex digits. Encoding.ASCII maps
    /// non-ASCII characters to '?', so scripts that differ only in such characters hash alike.
    /// </summary>
    public static string CalculateScriptHash(this string script)
    {
        using var mst = new MemoryStream(Encoding.ASCII.GetBytes(script));
        using var sha256 = SHA256.Create();
        var hashBytes = sha256.ComputeHash(mst);
        return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
    }

    /// <summary>
    /// Deflates the ASCII bytes of the script and widens each byte to a ushort in the range 0 to
    /// 255.
    /// </summary>
    public static ushort[] CompressScript(this string script)
    {
        using var output = new MemoryStream();
        // leaveOpen keeps output usable after the deflate stream closes. Closing it at the end of
        // this block writes the final compressed block before output is read.
        using (var mst = new MemoryStream(Encoding.ASCII.GetBytes(script)))
        using (var dfStream = new DeflateStream(output, CompressionMode.Compress, true))
        {
            mst.CopyTo(dfStream);
        }
        var bytes = output.ToArray();

        return bytes.Select(item => (ushort)item).ToArray();
    }

    /// <summary>
    /// Reverses CompressScript. Each ushort is narrowed to its low byte, then the bytes are
    /// inflated and decoded as ASCII.
    /// </summary>
    public static string UnCompressScript(this IEnumerable<ushort> compressed)
    {
        var outputStream = new MemoryStream();

        using var inputStream = new MemoryStream(compressed.Select(item => (byte)item).ToArray());
        using var zip = new DeflateStream(inputStream, CompressionMode.Decompress);
        zip.CopyTo(outputStream);
        return Encoding.ASCII.GetString(outputStream.ToArray());
    }

    /// <summary>
    /// The lookbehind and lookahead keep the marker comments out of the match. Singleline lets the
    /// greedy group span lines, from the first start marker to the last end marker.
    /// </summary>
    private static readonly Regex ReplaceConfigRegex = new(
        @"(?<=\-\- configuration section \-\-)(.*)(?=\-\- end of configuration section \-\-)",
        RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// Replaces only the text between the markers and puts the new configuration on lines of its
    /// own. A script without both markers is returned unchanged.
    /// </summary>
    public static string ReplaceStepConfigurationSection(this string script, string configuration) =>
        ReplaceConfigRegex.Replace(script, "\n" + configuration + "\n");

    public static string GetConfigurationSection(this string script)
    {
        var match = ReplaceConfigRegex.Match(script);
        // Returns the text between the markers, surrounding newlines included, or an empty string
        // when the markers are absent.
        return match.Success ? match.Groups[1].Value : string.Empty;
    }

    private static readonly Regex ReplaceWeightRegex = new(@"(?<=\-\- weight section \-\-)(.*)(?=\-\- end of weight section \-\-)",
        RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// Unlike the configuration variant, the weight text is trimmed before it is wrapped in
    /// newlines.
    /// </summary>
    public static string ReplaceWeightSection(this string script, string weightString) =>
        ReplaceWeightRegex.Replace(script, "\n" + weightString.Trim() + "\n");

    /// <summary>
    /// Copies the script without Lua line and block comments, keeping quoted strings and [[ ]] long
    /// strings. Example: "x = 1 -- note\ny = 2" gives "x = 1 \ny = 2", because the newline ending a
    /// comment is kept. All carriage returns are removed.
    /// </summary>
    public static string RemoveLuaComments(this string input)
    {
        input = input + "--"; // We need to correctly handle reaching end of string, so just add bogus token.
        input = input.Replace("\r", string.Empty).TrimEnd();
        var output = new StringBuilder();
        var inQuote = false;
        var quoteChar = '\0';
        var start = 0;
        // start marks the first character not yet copied. Each branch copies input[start..p]
        // before it moves past a quote, a long string or a comment.
        for (var p = 0; p < input.Length; p++)
        {
            if (!inQuote && (input[p] == '\"' || input[p] == '\''))
            {
                inQuote = true;
                quoteChar = input[p];
                output.Append(input[start..p]);
                output.Append(input[p]);
                start = p + 1;
                continue;
            }

            if (!inQuote && p + 1 < input.Length && input[p] == '[' && input[p + 1] == '[')
            {
                inQuote = true;
                quoteChar = '\0';
                output.Append(input[start..p]);
                output.Append(input[p]);
                output.Append(input[p + 1]);
                start = p + 2;
                continue;
            }

            // A matching quote preceded by a backslash does not close the string.
            if (inQuote && input[p] == quoteChar && (p == 0 || input[p - 1] != '\\'))
            {
                inQuote = false;
                output.Append(input[start..(p + 1)]);
                start = p + 1;
                continue;
            }

            if (inQuote && p + 3 < input.Length &&
                input.IndexOf("]]", p + 2, 2, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                inQuote = false;
                output.Append(input[start..(p + 2)]);
                start = p + 2;
                continue;
            }

            // A comment ends the current segment. The text before it is copied, then p jumps to
            // the end of the comment.
            if (!inQuote && input[p] == '-' && p + 1 < input.Length && input[p + 1] == '-')
            {
                output.Append(input[start..p]);
                if (p + 3 < input.Length && input[p + 2] == '[' && input[p + 3] == '[')
                {
                    var index = input.IndexOf("]]", p + 2, StringComparison.InvariantCultureIgnoreCase);
                    if (index != -1)
                    {
                        // Leaves p on the second ']' so that the loop's increment resumes just
                        // after the block comment.
                        p = index + 1;
                    }
                    else
                    {
                        p = input.Length; // All the rest are commented.
                    }
                }
                else
                {
                    var index = input.IndexOf('\n', p + 2);
                    if (index != -1)
                    {
                        // Leaves p just before the newline, so start becomes the newline and it is
                        // copied with the next segment.
                        p = index - 1;
                    }
                    else
                    {
                        p = input.Length; // All the rest are commented.
                    }
                }

                start = p + 1;
            }
        }

        // When the text ends outside a quote, the trailing "--" takes the line-comment branch with
        // no newline left, so start is Length + 1 and this appends nothing.
        output.Append(input[(start - 1)..]);
        return output.ToString();
    }

    /// <summary>
    /// Rebuilds generic names recursively without the arity suffix, for example Dictionary`2 of
    /// String and List`1 of Int32 gives "Dictionary&lt;String,List&lt;Int32&gt;&gt;".
    /// </summary>
    public static string GetFriendlyName(this Type type)
    {
        var name = type.Name;
        if (!type.IsGenericType) return name;
        var backtick = name.IndexOf('`');
        if (backtick > 0) name = name.Remove(backtick);
        name += "<";
        var typeParameters = type.GetGenericArguments();
        for (var i = 0; i < typeParameters.Length; ++i)
        {
            var typeParamName = GetFriendlyName(typeParameters[i]);
            name += i == 0 ? typeParamName : "," + typeParamName;
        }

        name += ">";

        return name;
    }

    /// <summary>
    /// Compares enum names as strings. An "Absolute" value type, or any value type whose name
    /// contains "RelativeElectrode", yields no prefix. Otherwise it returns a last-step term ending
    /// in " + " to put before an expression.
    /// </summary>
    public static string ToRelativeSource(this string scriptConnectionType, Enum stepMode, Enum valueType)
    {
        if (valueType.ToString() == "Absolute" || valueType.ToString().Contains("RelativeElectrode"))
        {
            return string.Empty;
        }

        // "Rvs1" and "Rvs2" map to the same terms as "1vsR" and "2vsR". Galvanostat has no terms
        // for "1vsR" or "2vsR", so those give an empty string.
        return stepMode.ToString() switch
        {
            "Potentiostat" => scriptConnectionType switch
            {
                "1vs2" => "V12_last_step + ",
                "1vsR" => "V1R_last_step + ",
                "2vsR" => "V2R_last_step + ",
                "Rvs1" => "V1R_last_step + ",
                "Rvs2" => "V2R_last_step + ",
                _ => string.Empty
            },
            "Galvanostat" => scriptConnectionType switch
            {
                "1vs2" => "i12_last_step + ",
                "Rvs1" => "i1R_last_step + ",
                "Rvs2" => "i2R_last_step + ",
                _ => string.Empty
            },
            _ => string.Empty
        };
    }

    /// <summary>
    /// Drops the oldest items until at most size remain. At size 3 with three items queued, adding
    /// a fourth removes the first. A size of zero or less leaves the queue empty, new item
    /// included.
    /// </summary>
    public static void EnqueueWithMaximum<T>(this Queue<T> queue, T itemToEnqueue, int size)
    {
        queue.Enqueue(itemToEnqueue);
        while (queue.Count > size)
        {
            queue.TryDequeue(out var _);
        }
    }

    public static IRuleBuilderOptions<T, TElement> IsFileNameConform<T, TElement>(
        this IRuleBuilder<T, TElement>
            ruleBuilder)
    {
        return ruleBuilder.SetValidator(
            new FileNameConformValidator<T, TElement>("Can not be used as Filename"));
    }

    /// <summary>
    /// Ties the lifetime of the item to the composite, which disposes it when the composite itself
    /// is disposed.
    /// </summary>
    public static void DisposeWith(this IDisposable itemToDispose, CompositeDisposable compositeDisposable)
        => compositeDisposable.Add(itemToDispose);


    public static byte[] ToByteArray(this Stream stream)
    {
        // A MemoryStream returns its whole contents whatever its Position. Any other stream is
        // copied from its current position to its end.
        if (stream is MemoryStream memoryStream)
            return memoryStream.ToArray();

        using var ms = new MemoryStream();
        stream.CopyTo(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Collects values into a list and emits it once a value fails the condition, with that value
    /// as the last element. With x &lt; 5, the values 1, 2, 7, 3 emit [1, 2, 7] and hold [3]. A
    /// list still open when the source completes is not emitted.
    /// </summary>
    public static IObservable<IList<TSource>> BufferWhile<TSource>(this IObservable<TSource> source,
        Func<TSource, bool> condition)
    {
        return source.AggregateUntil(
            () => new List<TSource>(),
            (list, value) =>
            {
                list.Add(value);
                return list;
            },
            list => !condition(list[^1]));
    }

    /// <summary>
    /// Each subscription gets its own accumulator from seed. After an emit, seed is called again,
    /// so the emitted list is not changed by later values.
    /// </summary>
    private static IObservable<TAccumulate> AggregateUntil<TSource, TAccumulate>(
        this IObservable<TSource> source,
        Func<TAccumulate> seed,
        Func<TAccumulate, TSource, TAccumulate> accumulator,
        Func<TAccumulate, bool> predicate)
    {
        return Observable.Create<TAccumulate>(observer =>
        {
            var accumulate = seed();
            return source.Subscribe(value =>
                {
                    accumulate = accumulator(accumulate, value);
                    if (predicate(accumulate))
                    {
                        observer.OnNext(accumulate);
                        accumulate = seed();
                    }
                }, observer.OnError, observer.OnCompleted);
        });
    }

    /// <summary>
    /// Reports the current platform through RuntimeInformation.IsOSPlatform.
    /// </summary>
    public static class OperatingSystem
    {
        public static bool IsWindows() =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        public static bool IsMacOs() =>
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

        public static bool IsLinux() =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
    }
}
