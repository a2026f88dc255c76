// Stand-in for the 4D results web API that Settings.ServerURL names, which can't be reached from here:
// it answers under /api/public/ on 127.0.0.1 from a JSON data file that it reads on every request.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public static class ResultsServer
{
    public static async Task Main(string[] args)
    {
        Start(int.Parse(args[0]), args[1]);
        Console.WriteLine($"results server on http://127.0.0.1:{args[0]}/api/public/ from {args[1]}");
        await Task.Delay(-1);
    }

    public static HttpListener Start(int port, string dataFile)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/api/public/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                var answer = Answer(context.Request.Url.Segments.Last(), context.Request.QueryString["date"], JObject.Parse(File.ReadAllText(dataFile)));
                context.Response.StatusCode = answer == null ? 404 : 200;
                var body = Encoding.UTF8.GetBytes(answer?.ToString() ?? "");
                context.Response.ContentType = "application/json; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        return listener;
    }

    static JObject Answer(string path, string date, JObject data)
    {
        var draws = data["draws"].OrderByDescending(d => (string)d["date"]).ToList();
        // A date argument takes the server's own form, "yyyy-MM-dd HH:mm:ss"; a time with no date asks for
        // the newest draws, and any other form is refused.
        var day = date?.Split(' ')[0] ?? "";
        if (day != "" && !DateTime.TryParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            return null;
        switch (path)
        {
            case "all_pages":
                return new JObject { ["status"] = "success", ["message"] = "", ["all_pages"] = data["pages"] };
            case "dates":
                return new JObject
                {
                    ["dates"] = new JArray(draws.Select(d => new JObject { ["type"] = d["type"], ["date"] = ServerDate(d) })),
                    ["next_live_dates"] = data["live"]
                };
            case "result":
                return Groups(draws.Where(d => day == "" || string.CompareOrdinal((string)d["date"], day) <= 0));
            case "pastresult":
                return Groups(draws.Where(d => (string)d["date"] == day));
        }
        return null;
    }

    // A draw's date in the server's form; a game with no draw yet has none.
    static JToken ServerDate(JToken draw) => draw["date"].Type == JTokenType.Null ? null : draw["date"] + " 00:00:00";

    // Each type's newest draw, with its prizes as rows: type_t[n] for the top three, _s[n] specials, _c[n] consolations.
    static JObject Groups(System.Collections.Generic.IEnumerable<JToken> draws) =>
        new JObject
        {
            ["result"] = new JArray(draws.GroupBy(d => (string)d["type"]).Select(g => g.First()).Select(d => new JObject
            {
                ["type"] = d["type"],
                ["date"] = ServerDate(d),
                ["result"] = new JArray(new[] { "t", "s", "c" }.SelectMany(slot => d[slot].Select((value, n) => new JObject
                {
                    ["type"] = d["type"],
                    ["value_type"] = $"{d["type"]}_{slot}[{n}]",
                    ["value"] = value,
                    ["run_no"] = d["run_no"]
                })))
            }))
        };
}
