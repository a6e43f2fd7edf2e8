/*
 * Lets Lua code make HTTP calls that answer with JSON. ExecuteJsonRequest blocks on
 * ExecuteJsonRequestAsync. That method picks one of two shared named Flurl clients, builds the
 * request from the HttpRequest's fields, and parses the reply. HTTP failures return an
 * HttpJsonResponse with null Json and error text rather than throwing.
 */
using Flurl;
using Flurl.Http;

using SollaRix.Server.Utils.Common.Extensions;
using System.Text;
using System.Text.Json.Nodes;
using System.Net.Http;

namespace SollaRix.Server.Utils.Server.Lua.Modules.Web;

public class LuaWebModule
{
	/// <summary>
	/// Synchronously executes a <see cref="HttpRequest"/> that returns JSON. See also: <see cref="ExecuteJsonRequestAsync(HttpRequest)"/>.
	/// </summary>
	/// <param name="request">The request to execute.</param>
	public HttpJsonResponse ExecuteJsonRequest(HttpRequest request)
	{
		// GetAwaiter().GetResult() blocks until the request ends and rethrows any exception
		// directly, not wrapped in an AggregateException.
		return ExecuteJsonRequestAsync(request).GetAwaiter().GetResult();
	}

	/// <summary>
	/// Asynchronously executes a <see cref="HttpRequest"/> that returns JSON. See also: <see cref="ExecuteJsonRequest(HttpRequest)"/>.
	/// </summary>
	/// <param name="request">The request to execute.</param>
	/// <returns>A <see cref="HttpJsonResponse"/> indicating the JSON payload if the request succeeds, and error info otherwise.</returns>
	public async Task<HttpJsonResponse> ExecuteJsonRequestAsync(HttpRequest request)
	{
		try
		{
			var client = GetHttpClient(request.IgnoreInvalidCertificate);
			var httpRequest = new FlurlRequest((Url)request.Url)
				.WithHeaders(request.Headers)
				.WithCookies(request.Cookies)
				.SetQueryParams(request.QueryParameters);

			// Only these four names are accepted, matched case-sensitively. "get" or "PATCH"
			// throws NotSupportedException, which the catch below does not handle, so it reaches
			// the caller.
			httpRequest.Verb = request.Method switch
			{
				"GET" => System.Net.Http.HttpMethod.Get,
				"POST" => System.Net.Http.HttpMethod.Post,
				"PUT" => System.Net.Http.HttpMethod.Put,
				"DELETE" => System.Net.Http.HttpMethod.Delete,
				_ => throw new NotSupportedException($"HTTP method {request.Method} is not supported.")
			};

			if (request.Body is not null)
			{
				httpRequest.Content = new StringContent(request.Body, Encoding.UTF8, "application/json");
			}

			if (request.Authentication != null)
			{
				httpRequest = httpRequest.WithBasicAuth(request.Authentication.Username, request.Authentication.Password);
			}

			var response = await client
				.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead)
				.ConfigureAwait(false);
			var responseJsonString = await response.GetStringAsync().ConfigureAwait(false);

			// An empty or whitespace-only body becomes an empty JSON object, so a reply with no
			// content parses to an empty JsonObject.
			if (responseJsonString.IsNullOrWhiteSpace())
			{
				responseJsonString = "{}";
			}

			// Invalid JSON makes Parse throw, and that exception is not caught here.
			var responseJson = JsonNode.Parse(responseJsonString);

			return new(responseJson);
		}

		catch (FlurlHttpException ex)
		{
			// Flurl raises this for failed calls such as non-success status codes. The response
			// body, if any, is read so the error text includes what the server sent.
			var content = await ex.GetResponseStringAsync().ConfigureAwait(false);
			var sb = ex.GetAllMessages()
				.Append(content ?? string.Empty)
				.Where(s => !s.IsNullOrWhiteSpace())
				.JoinBy("\n");

			return new((JsonNode?)null, sb + content);
		}
	}

	private static IFlurlClient GetHttpClient(bool ignoreCertificate)
	{
		IFlurlClient client;

		if (ignoreCertificate)
		{
			// GetOrAdd runs the configure step only when the name is first added. Every later call
			// with this flag reuses the same client, whose handler accepts any server certificate.
			client = FlurlHttp.Clients
				.GetOrAdd("temperature-controller-ignore-certificate", configure: builder =>
				{
					builder.ConfigureInnerHandler(hch =>
					{
						hch.ServerCertificateCustomValidationCallback = (_, _, _, _) => true;
					});
				});
		}
		else
		{
			// Uses a separate name so the default-validation client never shares the handler
			// configured above.
			client = FlurlHttp.Clients
				.GetOrAdd("temperature-controller", configure: builder =>
				{
				});
		}

		// Could call AllowAnyHttpStatus too, but this lib seems to bring use little value since all errors are handled.
		// https://github.com/tmenier/Flurl/issues/361
		// https://github.com/tmenier/Flurl/issues/102#issuecomment-985981584

		return client;
	}

	/// <summary>
	/// Wraps the result of a HTTP request that returns a body that is (intended to be) parseable as JSON.
	/// </summary>
	/// <param name="Json">The parsed JSON, or <see langword="null"/> on error.</param>
	/// <param name="Error">The first error message encountered while making and parsing the request, or <see langword="null"/> on success.</param>
	public record HttpJsonResponse(JsonNode? Json, string? Error = null);
}
