/*
 * Builds Lua source text that evaluates watch expressions in a script runtime and writes each
 * result as a row through ec.WriteOutputData with a timestamp, key, value and error column.
 * BuildWatchLua2 yields a self-contained block. The other path is split into definitions and
 * calls: BuildWatchLuaTablePrelude defines __measureHeap and __stringify, and BuildWatchLuaPrelude
 * defines the global __watch_eval that calls them. Both preludes must run before any call text
 * from BuildWatchLua is executed.
 */
namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Logs;

public static class OutputWatchViewHelper
{
	public static string BuildWatchLua2(
		string key,
		string expression,
		string fileName)
	{
		// The expression is spliced into the Lua source verbatim, while key and fileName land
		// inside Lua double-quoted strings. xpcall with debug.traceback puts a stack trace in the
		// Error column when evaluation fails.
		return $@"do
  local ok, err = xpcall(function()
    local value = {expression}
    ec.WriteOutputData(""{fileName}"", true,
      ""t"", ""s"", ec.GetSeconds(),
      ""Key"", """", ""{key}"",
      ""Value"", """", tostring(value),
      ""Error"", """", """")
  end, debug.traceback)

  if not ok then
    ec.WriteOutputData(""{fileName}"", true,
      ""t"", ""s"", ec.GetSeconds(),
      ""Key"", """", ""{key}"",
      ""Value"", """", """",
      ""Error"", """", tostring(err or """"))
  end
end";
    }

	private static string BuildHeapMeasureLuaPrelude()
	{
		return @"function __measureHeap(val, visited)
  -- Use debug.getsize if available, otherwise return 0
  if debug.getsize then
    -- Flag ""upv"" means: also count upvalues (u), function prototypes (p), and traverse values (v)
    return debug.getsize(val, ""upv"")
  else
    return 0
  end
end";
	}

	public static string BuildWatchLuaTablePrelude()
	{
		// __stringify stops at nesting depth 3 with "..." and marks a table seen twice as
		// "(circular)". Entries are joined with literal __NL__ tokens rather than newline
		// characters. For example, {10,20} becomes "[__NL__  10,__NL__  20__NL__]". A table whose
		// keys are not exactly 1..n is printed as key = value pairs.
		return "  " + BuildHeapMeasureLuaPrelude() + @"
  function __stringify(val, depth, visited)
    depth = depth or 0
    visited = visited or {}

    if depth > 3 then return ""..."" end

    local t = type(val)

    if t == ""nil"" then
      return ""nil""
    elseif t == ""boolean"" then
      return tostring(val)
    elseif t == ""number"" then
      return tostring(val)
    elseif t == ""string"" then
      return '""' .. val .. '""'
    elseif t == ""function"" then
      return ""function""
    elseif t == ""thread"" then
      return ""thread""
    elseif t == ""userdata"" then
      return ""userdata""
    elseif t == ""table"" then
      if visited[val] then return ""(circular)"" end
      visited[val] = true

      local parts = {}
      local isArray = true
      local count = 0

      -- Check if it's an array
      for k, v in pairs(val) do
        count = count + 1
        if type(k) ~= ""number"" or k ~= count then
          isArray = false
          break
        end
      end

      local indent = string.rep(""  "", depth + 1)
      local closeIndent = string.rep(""  "", depth)

      if isArray and count > 0 then
        -- Format as array
        for i, v in ipairs(val) do
          table.insert(parts, indent .. __stringify(v, depth + 1, visited))
        end
        return ""[__NL__"" .. table.concat(parts, "",__NL__"") .. ""__NL__"" .. closeIndent .. ""]""
      else
        -- Format as object
        for k, v in pairs(val) do
          local key = type(k) == ""string"" and k or ""["" .. tostring(k) .. ""]""
          table.insert(parts, indent .. key .. "" = "" .. __stringify(v, depth + 1, visited))
        end
        return ""{__NL__"" .. table.concat(parts, "",__NL__"") .. ""__NL__"" .. closeIndent .. ""}""
      end
    else
      return tostring(val)
    end
  end";
	}

	public static string BuildWatchLuaPrelude()
	{
		// The expression is wrapped in "return (...)", so only expressions compile. A syntax error
		// writes a row with an empty Value and the compiler message. On success, __measureHeap's
		// result goes into HeapBytes, which reads "0" when debug.getsize is missing.
		return @"do
  function __watch_eval(key, expr, fileName)
    -- compile (syntax errors)
    local fn, cerr = load(""return ("" .. expr .. "")"", ""=(watch)"", ""t"", _ENV)

    if not fn then
      ec.WriteOutputData(fileName, true,
        ""t"", ""s"", ec.GetSeconds(),
        ""Key"", """", key,
        ""Value"", """", """",
        ""HeapKB"", """", tostring(collectgarbage(""count"")),
        ""Error"", """", tostring(cerr or ""compile error""))
      return
    end

    -- execute (runtime errors)
    local ok, result = pcall(fn)

    local heapBytes = ok and tostring(__measureHeap(result)) or ""0""

    if ok then
      local valueStr = __stringify(result)
      ec.WriteOutputData(fileName, true,
        ""t"", ""s"", ec.GetSeconds(),
        ""Key"", """", key,
        ""Value"", """", valueStr,
        ""HeapBytes"", """", tostring(heapBytes),
        ""Error"", """", """")
    else
      ec.WriteOutputData(fileName, true,
        ""t"", ""s"", ec.GetSeconds(),
        ""Key"", """", key,
        ""Value"", """", """",
        ""HeapBytes"", """", ""0"",
        ""Error"", """", tostring(result or ""runtime error""))
    end
  end
end";
	}

	public static string BuildWatchLua(
		string key,
		string expression,
		string fileName)
	{
		string LuaString(string s)
		{
			// Backslashes are doubled first so the escapes added afterwards are not doubled again.
			// For example, a"b CR LF c becomes a\"b\nc, since CR is dropped and LF becomes the two
			// characters backslash and n.
			return s
				.Replace("\\", "\\\\")
				.Replace("\"", "\\\"")
				.Replace("\r", "")
				.Replace("\n", "\\n");
		}

		return $"__watch_eval(\"{LuaString(key)}\", \"{LuaString(expression)}\", \"{LuaString(fileName)}\")";
	}
}
