// Stand-in for the conference OData service (it can't be had here): a small HTTP server on 127.0.0.1 that
// serves every entity set of a JSON data file as {"value":[...]}, applying $filter=PROP eq 'value'. The
// file is read again on each request, so a changed file is a changed service; an unknown set gives 404.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ODataService;

public sealed class ODataServer : IDisposable
{
    static readonly Regex FilterPattern = new(@"^(\w+) eq '((?:[^']|'')*)'$");

    readonly HttpListener listener = new();
    readonly string dataFile;

    public ODataServer(int port, string dataFile)
    {
        this.dataFile = dataFile;
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(Serve);
    }

    /// <summary>Arguments: the port (default 5080) and the data file (default data.json beside the program).</summary>
    public static void Main(string[] args)
    {
        var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json");
        using var server = new ODataServer(port, dataFile);
        Console.WriteLine($"OData service stand-in on http://127.0.0.1:{port}/ serving {dataFile}");
        Thread.Sleep(Timeout.Infinite);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }

            int status;
            string body;
            try
            {
                (status, body) = Query(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString["$filter"]);
            }
            catch (Exception e)
            {
                (status, body) = (500, new JsonObject { ["error"] = e.Message }.ToJsonString());
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
            context.Response.Close();
        }
    }

    (int, string) Query(string entitySet, string filter)
    {
        if (JsonNode.Parse(File.ReadAllText(dataFile))[entitySet] is not JsonArray entries)
            return (404, new JsonObject { ["error"] = $"no entity set {entitySet}" }.ToJsonString());

        IEnumerable<JsonNode> found = entries;
        if (filter != null)
        {
            var match = FilterPattern.Match(filter);
            if (!match.Success)
                return (400, new JsonObject { ["error"] = $"unsupported filter {filter}" }.ToJsonString());
            var value = match.Groups[2].Value.Replace("''", "'");
            found = entries.Where(entry => entry[match.Groups[1].Value]?.ToString() == value);
        }

        return (200, new JsonObject { ["value"] = new JsonArray(found.Select(entry => entry.DeepClone()).ToArray()) }.ToJsonString());
    }

    public void Dispose()
    {
        listener.Close();
    }
}
