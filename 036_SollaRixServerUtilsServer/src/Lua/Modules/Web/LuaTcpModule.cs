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

			stream.ReadTimeout = 10_000;
			stream.WriteTimeout = 10_000;

			byte[] msgEncoded = encoding.GetBytes(message);
			stream.Write(msgEncoded, 0, msgEncoded.Length);

			byte[] bytes = new byte[1024];
			int bytesRead = stream.Read(bytes, 0, bytes.Length);

			sb.Append(encoding.GetString(bytes, 0, bytesRead));

			stream.Close();
			client.Close();
		}
		catch (Exception e)
		{
			return sb?.ToString() + e.Message;
		}

		return sb!.ToString();
	}
}
