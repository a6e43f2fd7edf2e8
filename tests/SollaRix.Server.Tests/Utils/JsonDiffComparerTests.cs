/*
 * Checks the text JsonDiffComparer.CompareJson produces: one marked line per removed, added or
 * changed value with its dotted path, empty text for equal input, and an error text for unparsable
 * input.
 */
using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.Tests.Utils;

public class JsonDiffComparerTests
{
    [Fact]
    public void Reports_added_removed_and_changed_properties()
    {
        // Key a exists only in the first text, d only in the second, and b.c holds different
        // strings.
        var diff = JsonDiffComparer.CompareJson("""{"a":1,"b":{"c":"x"}}""", """{"b":{"c":"y"},"d":true}""");

        Assert.Contains("- Removed at a: 1", diff);
        Assert.Contains("+ Added at d: True", diff);
        Assert.Contains("~ Changed at b.c: x → y", diff);
        Assert.Equal(string.Empty, JsonDiffComparer.CompareJson("""{"a":[1,2]}""", """{"a":[1,2]}"""));
    }

    [Fact]
    public void Invalid_json_comes_back_as_an_error_text()
    {
        Assert.StartsWith("Error comparing JSON", JsonDiffComparer.CompareJson("{", "{}"));
    }
}
