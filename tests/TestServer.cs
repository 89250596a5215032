using System.Net;
using System.Net.Sockets;

/// <summary>The server stand-in on a free local port with its sample data; the game is pointed at it.</summary>
public sealed class TestServer : IDisposable
{
    readonly GameServer server = new GameServer();

    public TestServer()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server.Start(port, Path.Combine(AppContext.BaseDirectory, "server-data.json"));
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
    }

    public void Dispose()
    {
        // The game stays pointed at the closed port: unreachable.
        server.Stop();
    }
}
