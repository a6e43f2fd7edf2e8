/*
 * Describes one listener endpoint: protocol, port and an optional secure flag.
 */
namespace NorraVio.Hosting;

public record KestrelListener(string Protocol, int Port, bool Secure = false);
