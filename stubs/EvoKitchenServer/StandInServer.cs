// Small working replacement of the EvoKitchen "Kitchen Performance Table" server: an HttpListener that takes
// the point's token from the "Token" header (401 without one), keeps each point's pause and boost, answers
// the status and the settings, and prints one line for each ping, order, category and item that arrives.
using System.Net;
using System.Text;
using System.Text.Json;

namespace EvoKitchenServer;

public sealed class StandInServer : IDisposable
{
    private sealed class Point
    {
        public DateTime PausedUntil;
        public DateTime BoostedUntil;
        public double BoostRatio;
    }

    private readonly HttpListener _listener = new();
    private readonly Dictionary<string, Point> _points = new();
    private readonly bool _updateMenuEnabled;
    private readonly TextWriter _output;

    public StandInServer(string url, bool updateMenuEnabled, TextWriter output)
    {
        _updateMenuEnabled = updateMenuEnabled;
        _output = TextWriter.Synchronized(output);
        _listener.Prefixes.Add(url.EndsWith('/') ? url : url + "/");
        _listener.Start();
        Task.Run(Listen);
    }

    private async Task Listen()
    {
        while (_listener.IsListening)
        {
            try
            {
                var context = await _listener.GetContextAsync();
                try
                {
                    Handle(context);
                }
                catch (Exception e) when (e is JsonException or KeyNotFoundException or InvalidOperationException)
                {
                    Answer(context, HttpStatusCode.BadRequest, null);
                }
            }
            catch (HttpListenerException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
        }
    }

    private void Handle(HttpListenerContext context)
    {
        var token = context.Request.Headers["Token"];
        if (string.IsNullOrEmpty(token))
        {
            Answer(context, HttpStatusCode.Unauthorized, null);
            return;
        }

        var body = context.Request.HasEntityBody
            ? JsonDocument.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()).RootElement
            : default;
        object answer = null;
        lock (_points)
        {
            if (!_points.TryGetValue(token, out var point))
                _points[token] = point = new Point();
            var now = DateTime.UtcNow;
            switch (context.Request.Url!.AbsolutePath)
            {
                case "/api/status":
                    var boosted = point.BoostedUntil > now;
                    answer = new { PausedFor = MinutesLeft(point.PausedUntil), BoostedFor = MinutesLeft(point.BoostedUntil), BoostRatio = boosted ? point.BoostRatio : 0 };
                    break;
                case "/api/settings":
                    answer = new { UpdateMenuEnabled = _updateMenuEnabled };
                    break;
                case "/api/pause":
                    point.PausedUntil = now.AddMinutes(body.GetProperty("Minutes").GetInt32());
                    Print(token, $"paused for {body.GetProperty("Minutes")} min");
                    break;
                case "/api/resume":
                    point.PausedUntil = default;
                    Print(token, "resumed");
                    break;
                case "/api/boost":
                    point.BoostedUntil = now.AddMinutes(body.GetProperty("Minutes").GetInt32());
                    point.BoostRatio = body.GetProperty("Ratio").GetDouble();
                    Print(token, $"boosted for {body.GetProperty("Minutes")} min, ratio {point.BoostRatio}");
                    break;
                case "/api/unboost":
                    point.BoostedUntil = default;
                    Print(token, "unboosted");
                    break;
                case "/api/ping":
                    Print(token, "ping");
                    break;
                case "/api/orders":
                    foreach (var order in body.EnumerateArray())
                        Print(token, $"order {order.GetProperty("Number")}, revision {order.GetProperty("Revision")}, {order.GetProperty("Status")}, {order.GetProperty("Items").GetArrayLength()} item(s)");
                    break;
                case "/api/categories":
                case "/api/items":
                    foreach (var entry in body.EnumerateArray())
                        Print(token, $"{(context.Request.Url.AbsolutePath == "/api/items" ? "item" : "category")} {entry.GetProperty("Name")}");
                    break;
                default:
                    Answer(context, HttpStatusCode.NotFound, null);
                    return;
            }
        }
        Answer(context, HttpStatusCode.OK, answer);
    }

    private static int MinutesLeft(DateTime until)
    {
        return until > DateTime.UtcNow ? (int)Math.Ceiling((until - DateTime.UtcNow).TotalMinutes) : 0;
    }

    private void Print(string token, string line) => _output.WriteLine($"[{token}] {line}");

    private static void Answer(HttpListenerContext context, HttpStatusCode status, object answer)
    {
        context.Response.StatusCode = (int)status;
        if (answer != null)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
        }
        context.Response.Close();
    }

    public void Dispose() => _listener.Close();
}
