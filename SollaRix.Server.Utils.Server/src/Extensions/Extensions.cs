/*
 * Static helpers for script text (hashing, Deflate packing, rewriting or reading marked sections,
 * stripping Lua comments) plus small type, queue, stream, observable and platform utilities.
 * Hashing and packing go through ASCII bytes, so non-ASCII characters do not survive a
 * CompressScript/UnCompressScript round trip. The section methods share the regexes below, so
 * replacing and reading agree on where a body starts and ends.
 */
using System.IO.Compression;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Utils.Server.Extensions;

public static class Extensions
{
    /// <summary>
    /// Matches only the body between the start and end markers, leaving both markers in place;
    /// Singleline lets it span lines, lazy .*? stops at the first end marker, and whitespace just
    /// before that marker stays outside the match.
    /// </summary>
    private static readonly Regex ReplaceConfigRegex = new(@"(?<=\-\- configuration section \-\-)(.*?)(?=\s*\-\- end of configuration section \-\-)",
        RegexOptions.Singleline | RegexOptions.Compiled);

    private static readonly Regex ReplaceWeightRegex = new(@"(?<=\-\- weight section \-\-)(.*?)(?=\s*\-\- end of weight section \-\-)",
        RegexOptions.Singleline | RegexOptions.Compiled);

    /// <summary>
    /// Hashes the input followed by the salt as UTF-8 with SHA-512, giving 128 uppercase hex
    /// characters once the dashes from BitConverter.ToString are removed; null or empty input
    /// throws.
    /// </summary>
    public static string GetSaltedHash(this string stringToHash, string salt)
    {
        if (string.IsNullOrEmpty(stringToHash))
        {
            throw new ArgumentException("String to Hash can not be Empty.", stringToHash);
        }

        using var sha512 = SHA512.Create();
        var inputBytes = Encoding.UTF8.GetBytes(stringToHash + salt);
        return BitConverter.ToString(sha512.ComputeHash(inputBytes)).Replace("-", string.Empty);
    }

    public static string GenerateTypeName(this Type type)
    {
        return type.Name.ToLower();
    }

    /// <summary>
    /// SHA-256 over the script's ASCII bytes, returned as 64 uppercase hex characters.
    /// </summary>
    public static string CalculateScriptHash(this string script)
    {
        using var ms = new MemoryStream(Encoding.ASCII.GetBytes(script));
        using var sha256 = SHA256.Create();
        return BitConverter.ToString(sha256.ComputeHash(ms)).Replace("-", string.Empty);
    }

    /// <summary>
    /// The inner using block disposes the DeflateStream first so all compressed data is flushed,
    /// and leaveOpen keeps output readable; each byte is then widened to a ushort in 0..255.
    /// </summary>
    public static ushort[] CompressScript(this string script)
    {
        using var output = new MemoryStream();
        using (var input = new MemoryStream(Encoding.ASCII.GetBytes(script)))
        using (DeflateStream ds = new DeflateStream(output, CompressionMode.Compress, true))
        {
            input.CopyTo(ds);
        }

        return output.ToArray().Select(item => (ushort)item).ToArray();
    }

    /// <summary>
    /// Reverse of CompressScript: narrows each value back to a byte, inflates the whole stream,
    /// then decodes the result as ASCII.
    /// </summary>
    public static string UnCompressScript(this IEnumerable<ushort> compressed)
    {
        var output = new MemoryStream();

        // Use the newly created memory stream for the decompressed data.
        using (var ms = new MemoryStream(compressed.Select(item => (byte)item).ToArray()))
        using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Decompress))
        {
            ds.CopyTo(output);
        }

        return Encoding.ASCII.GetString(output.ToArray());
    }

    /// <summary>
    /// Replaces the body of every configuration section with a newline plus the configuration run
    /// through Indent with four spaces; a script without the markers comes back unchanged.
    /// </summary>
    public static string ReplaceStepConfigurationSection(this string script, string configuration)
    {
        return ReplaceConfigRegex.Replace(
            script,
            "\n" + configuration.Indent("    "));
    }

    /// <summary>
    /// Returns the first section body, including the line break after the start marker, or an empty
    /// string when there is none.
    /// </summary>
    public static string GetConfigurationSection(this string script)
    {
        var m = ReplaceConfigRegex.Match(script);
        if (m.Success)
        {
            return m.Groups[1].Value;
        }

        return string.Empty;
    }

    public static string ReplaceWeightSection(this string script, string weightString)
    {
        return ReplaceWeightRegex.Replace(
            script,
            "\n" + weightString.Indent("    "));
    }

    /// <summary>
    /// Copies text in chunks from copyFrom up to the current index, tracking whether the scan is
    /// inside a quoted or [[ ]] string, and skips '--' line comments and '--[[ ... ]]' block
    /// comments found outside strings; comment text itself is never copied.
    /// </summary>
    public static string RemoveLuaComments(this string input)
    {
        // The appended '--' is a trailing comment the loop consumes to flush the last real text:
        // "x = 1" becomes "x = 1--", the '--' at index 5 appends "x = 1" and moves i to 7.
        input += "--";
        // Removing carriage returns leaves '\n' as the only line end, which the line-comment
        // search relies on.
        input = input.Replace("\r", string.Empty).TrimEnd();
        var sb = new StringBuilder();
        var inString = false;
        var stringChar = '\0';
        var copyFrom = 0;

        for (var i = 0; i < input.Length; i++)
        {
            if (!inString)
            {
                if (input[i] == '"' || input[i] == '\'')
                {
                    inString = true;
                    stringChar = input[i];
                    sb.Append(input.Substring(copyFrom, i - copyFrom));
                    sb.Append(input[i]);
                    copyFrom = i + 1;
                    continue;
                }
            }

            if (!inString && i + 1 < input.Length && input[i] == '[' && input[i + 1] == '[')
            {
                inString = true;
                stringChar = '\0';
                sb.Append(input.Substring(copyFrom, i - copyFrom));
                sb.Append(input[i]);
                sb.Append(input[i + 1]);
                copyFrom = i + 2; // Copy from after the [[
            }
            else
            {
                if (inString && input[i] == stringChar)
                {
                    // A quote preceded by a backslash is escaped and does not end the string;
                    // otherwise text through the closing quote is flushed.
                    if (i == 0 || input[i - 1] != '\\')
                    {
                        inString = false;
                        sb.Append(input.Substring(copyFrom, i - copyFrom + 1));
                        copyFrom = i + 1; // Copy from after the "
                        continue;
                    }
                }

                if (inString && i + 3 < input.Length && input.IndexOf("]]", i + 2, 2, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    inString = false;
                    sb.Append(input.Substring(copyFrom, i - copyFrom + 2));
                    copyFrom = i + 2; // Copy from after the ]]
                }
                else if (!inString && input[i] == '-' && i + 1 < input.Length && input[i + 1] == '-')
                {
                    sb.Append(input.Substring(copyFrom, i - copyFrom));
                    if (i + 3 < input.Length && input[i + 2] == '[' && input[i + 3] == '[')
                    {
                        // Multiline comment
                        var endIndex = input.IndexOf("]]", i + 2, StringComparison.InvariantCultureIgnoreCase);
                        if (endIndex != -1)
                        {
                            // Landing on the second ']' lets the loop's i++ step past the block
                            // comment; an unclosed block drops the rest of the input.
                            i = endIndex + 1;
                        }
                        else
                        {
                            i = input.Length;
                        }
                    }
                    else
                    {
                        var endLineIndex = input.IndexOf('\n', i + 2);
                        if (endLineIndex != -1)
                        {
                            // Stopping just before the '\n' keeps the line break, since copyFrom
                            // then lands on it.
                            i = endLineIndex - 1;
                        }
                        else
                        {
                            i = input.Length;
                        }
                    }

                    copyFrom = i + 1;
                }
            }
        }

        sb.Append(input.Substring(copyFrom - 1));

        return sb.ToString();
    }

    /// <summary>
    /// Drops the backtick arity and recurses into generic arguments, e.g. Dictionary&lt;string,
    /// List&lt;int&gt;&gt; gives "Dictionary&lt;String,List&lt;Int32&gt;&gt;"; non-generic types
    /// return Name unchanged.
    /// </summary>
    public static string GetFriendlyName(this Type type)
    {
        var friendlyName = type.Name;
        if (!type.IsGenericType)
        {
            return friendlyName;
        }

        var iBacktick = friendlyName.IndexOf('`');
        if (iBacktick > 0)
        {
            friendlyName = friendlyName.Remove(iBacktick);
        }

        friendlyName += "<";
        var typeParameters = type.GetGenericArguments();
        for (var i = 0; i < typeParameters.Length; i++)
        {
            var typeParamName = GetFriendlyName(typeParameters[i]);
            friendlyName += i == 0 ? typeParamName : "," + typeParamName;
        }

        friendlyName += ">";

        return friendlyName;
    }

    /// <summary>
    /// Matches on enum member names: an 'Absolute' or any 'RelativeElectrode' value type gives no
    /// prefix, Potentiostat with "i12_V1R" gives "V1R_last_step + ", and any pair not listed gives
    /// an empty string.
    /// </summary>
    public static string ToRelativeSource(this string scriptConnectionType, Enum stepMode, Enum valueType)
    {
        if (valueType.ToString() == "Absolute" || valueType.ToString().Contains("RelativeElectrode"))
        {
            return string.Empty;
        }

        return (stepMode.ToString(), scriptConnectionType) switch
        {
            ("Potentiostat", "1vs2") => "V12_last_step + ",
            ("Potentiostat", "i12_V12") => "V12_last_step + ",
            ("Potentiostat", "1vsR") => "V1R_last_step + ",
            ("Potentiostat", "i12_V1R") => "V1R_last_step + ",
            ("Potentiostat", "2vsR") => "V2R_last_step + ",
            ("Potentiostat", "i12_V2R") => "V2R_last_step + ",
            ("Potentiostat", "Rvs1") => "V1R_last_step + ",
            ("Potentiostat", "i1R_V1R") => "V1R_last_step + ",
            ("Potentiostat", "Rvs2") => "V2R_last_step + ",
            ("Potentiostat", "i2R_V2R") => "V2R_last_step + ",
            ("Potentiostat", _) => string.Empty,
            ("Galvanostat", "1vs2") => "i12_last_step + ",
            ("Galvanostat", "i12_V12") => "i12_last_step + ",
            ("Galvanostat", "Rvs1") => "i1R_last_step + ",
            ("Galvanostat", "i1R_V1R") => "i1R_last_step + ",
            ("Galvanostat", "Rvs2") => "i2R_last_step + ",
            ("Galvanostat", "i2R_V2R") => "i2R_last_step + ",
            ("Galvanostat", _) => string.Empty,
            _ => string.Empty
        };
    }

    /// <summary>
    /// Enqueues, then drops the oldest items until Count is at most size; with size 3 and three
    /// items, a fourth pushes out the first, and size 0 leaves the queue empty.
    /// </summary>
    public static void EnqueueWithMaximum<T>(this Queue<T> queue, T itemToEnqueue, int size)
    {
        queue.Enqueue(itemToEnqueue);
        while (queue.Count > size)
        {
            queue.TryDequeue(out _);
        }
    }

    /// <summary>
    /// MemoryStream.ToArray returns the whole buffer regardless of Position, while other streams
    /// are copied from their current position.
    /// </summary>
    public static byte[] ToByteArray(this Stream stream)
    {
        if (stream is MemoryStream ms)
        {
            return ms.ToArray();
        }

        using var output = new MemoryStream();
        stream.CopyTo(output);
        return output.ToArray();
    }

    /// <summary>
    /// Emits a list when an item fails condition, that item being last; condition x &lt; 10 over 1,
    /// 2, 15, 3 emits [1, 2, 15] and holds 3, and a partial list is not emitted on completion.
    /// </summary>
    public static IObservable<IList<TSource>> BufferWhile<TSource>(this IObservable<TSource> source, Func<TSource, bool> condition)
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
    /// Each subscription gets its own accumulator, replaced by a fresh seed after each emission so
    /// emitted lists are not added to later; errors and completion pass straight through.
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

    public static class OperatingSystem
    {
        public static bool IsWindows()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        public static bool IsMacOs()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        }

        public static bool IsLinux()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        }
    }
}
