using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using ODataService;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConferenceSchedule.Tests;

/// <summary>The OData service stand-in on loopback over a copy of its sample data, which a test may change;
/// CONFERENCE_ODATA_URL points the app at it.</summary>
public sealed class ConferenceService : IDisposable
{
    public const string FirstEventId = "3f2c9a1e-5b7d-4c1a-9e2f-0a6b8c4d1e01";

    public string DataFile { get; } = Path.GetTempFileName();
    readonly ODataServer server;

    public ConferenceService()
    {
        File.Copy(Path.Combine(AppContext.BaseDirectory, "data.json"), DataFile, true);
        var port = FreePort();
        server = new ODataServer(port, DataFile);
        Environment.SetEnvironmentVariable("CONFERENCE_ODATA_URL", $"http://127.0.0.1:{port}/");
    }

    /// <summary>Points the app at a loopback port where nothing listens.</summary>
    public static void Down() => Environment.SetEnvironmentVariable("CONFERENCE_ODATA_URL", $"http://127.0.0.1:{FreePort()}/");

    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Changes the service's data: the file is read again on the next request.</summary>
    public void Change(Action<JsonNode> edit)
    {
        var data = JsonNode.Parse(File.ReadAllText(DataFile));
        edit(data);
        File.WriteAllText(DataFile, data.ToJsonString());
    }

    public void Dispose()
    {
        server.Dispose();
        File.Delete(DataFile);
    }
}
