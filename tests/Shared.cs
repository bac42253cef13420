using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One stand-in service and one client state folder for every test (a new RSA key takes seconds
/// under Mono). The address setting points the client at the stand-in.
/// </summary>
static class Shared
{
    public static readonly string State = Path.Combine(Path.GetTempPath(), "misaren-tests-" + Guid.NewGuid().ToString("N"));
    public static readonly StubService Stub;

    static Shared()
    {
        Directory.CreateDirectory(State);
        Environment.SetEnvironmentVariable("MISAREN_CLIENT_STATE", State);
        var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start(); int port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
        Stub = new StubService(port);
        Environment.SetEnvironmentVariable("MISAREN_API_URL", Stub.Url);
    }

    public static ClientApi Client() { return new ClientApi(false); }

    /// <summary>Begins behind the licence check: a session registered on the stand-in, the token set by the test.</summary>
    public static ClientApi Licensed()
    {
        var api = Client();
        api.Token = Guid.NewGuid().ToString("N");
        Stub.RegisterSession(api.Token, api.Identity());
        return api;
    }
}
