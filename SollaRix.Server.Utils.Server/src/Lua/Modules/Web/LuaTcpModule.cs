/*
 * Lets Lua code do one request-reply exchange over TCP. It connects, writes the encoded message
 * once, collects reply bytes until the server closes or falls silent, and decodes them with the
 * same encoding. Connect, read and write failures propagate to the caller.
 */
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SollaRix.Server.Utils.Server.Lua.Modules.Web;

public class LuaTcpModule
{
	/// <summary>
	/// Sends a message to a TCP server and waits for a response.
	/// </summary>
	/// <param name="message">Message to send.</param>
	/// <param name="ip">The ip address of the server.</param>
	/// <param name="port">THe port of the server.</param>
	/// <param name="encoding">The encoding used to send and receive the message. Defaults to <see cref="Encoding.Latin1"/>.</param>
	/// <returns>The received bytes encoded according to the <paramref name="encoding"/> parameter.</returns>
	/// <exception cref="Exception">Various exceptions that usually arise from a failed connection.</exception>
	public string SendMessage(string message, string ip, int port, Encoding? encoding = null)
	{
		encoding ??= Encoding.Latin1;
		StringBuilder sb = new();
		try
		{
			using TcpClient client = new(ip, port);
			NetworkStream stream = client.GetStream();

			// Both timeouts are in milliseconds, so a stalled write or first read throws after 10
			// seconds.
			stream.ReadTimeout = 10_000;
			stream.WriteTimeout = 10_000;

			byte[] msgEncoded = encoding.GetBytes(message);
			stream.Write(msgEncoded, 0, msgEncoded.Length);

			byte[] buffer = new byte[1024];
			using MemoryStream bytes = new();
			int bytesRead = stream.Read(buffer, 0, buffer.Length);
			// The reply has no end mark, and the server may keep the connection open: what follows
			// within a short pause, up to the server closing the connection, belongs to it.
			while (bytesRead > 0)
			{
				bytes.Write(buffer, 0, bytesRead);
				// Poll waits 100,000 microseconds (0.1 s). If nothing arrives, or Read returns 0
				// because the peer closed, the loop ends. A reply sent as 300 bytes and then 200
				// bytes 50 ms later yields all 500.
				bytesRead = client.Client.Poll(100_000, SelectMode.SelectRead) ? stream.Read(buffer, 0, buffer.Length) : 0;
			}

			sb.Append(encoding.GetString(bytes.ToArray()));

			stream.Close();
			client.Close();
		}
		catch (Exception)
		{
			throw;
		}

		return sb!.ToString();
	}
}
