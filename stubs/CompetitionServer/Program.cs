// Stand-in for the competition web API that the app calls at http://api.example; not the real server.
using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CompetitionServer
{
    public static class Server
    {
        static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// Builds the app over dataFile (read once, here), listening on url, e.g. "http://127.0.0.1:0".
        /// Routes match on the path whatever the Host, so proxied absolute-form requests for
        /// http://api.example/... are answered. app.Urls is empty before app.Start(); after it, app.Urls
        /// (the same list as IServerAddressesFeature.Addresses) holds the bound address with the real
        /// port, e.g. "http://127.0.0.1:39123" for port 0. Start/StopAsync need Microsoft.Extensions.Hosting.
        /// </summary>
        public static WebApplication Create(string dataFile, string url)
        {
            var data = JsonNode.Parse(File.ReadAllText(dataFile));
            var competitions = data["competitions"].AsArray();
            var fights = data["fights"].AsArray().Select(f => f.AsObject()).ToList();

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();

            app.MapGet("/api/competition/getCompetitions", () => Json(competitions));

            app.MapGet("/api/competition/getFightIds", (HttpRequest req) =>
            {
                int refId = Number(req, "ref_id"), type = Number(req, "_type"), team = Number(req, "team");
                string fname = req.Query["fname"].ToString(), lname = req.Query["lname"].ToString();
                var ids = new JsonArray();
                foreach (var f in fights.Where(f => Int(f, "ref_id") == refId && Matches(f, type, team, fname, lname)))
                    ids.Add(Int(f, "id"));
                return Json(ids);
            });

            app.MapGet("/api/competition/getFightById", (HttpRequest req) =>
            {
                var fight = fights.FirstOrDefault(f => Int(f, "id") == Number(req, "id"));
                return fight == null ? Results.NotFound() : Json(fight);
            });

            return app;
        }

        /// <summary>_type: 1 all, 2 coming, 3 ended, 4 my team (team 0 = all), 5 my competitor (coming).</summary>
        static bool Matches(JsonObject f, int type, int team, string fname, string lname)
        {
            bool ended = (bool)f["Ended"];
            switch (type)
            {
                case 1: return true;
                case 2: return !ended;
                case 3: return ended;
                case 4: return team == 0 || Int(f, "Team1") == team || Int(f, "Team2") == team;
                case 5:
                    return !ended &&
                        ((Str(f, "Name1") == fname && Str(f, "LastName1") == lname) ||
                         (Str(f, "Name2") == fname && Str(f, "LastName2") == lname));
                default: return false;
            }
        }

        static int Int(JsonObject f, string key) => (int)f[key];
        static string Str(JsonObject f, string key) => (string)f[key];

        /// <summary>A query number; missing or not a number counts as 0.</summary>
        static int Number(HttpRequest req, string key) => int.TryParse(req.Query[key].ToString(), out var n) ? n : 0;

        static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(Relaxed), "application/json; charset=utf-8");

        /// <summary>dotnet run --project stubs/CompetitionServer -- [--data FILE] [--urls URL]; runs until killed.</summary>
        public static void Main(string[] args)
        {
            var dataFile = Path.Combine(AppContext.BaseDirectory, "data.json");
            var url = "http://127.0.0.1:5080";
            for (var i = 0; i < args.Length; i += 2)
            {
                if (i + 1 == args.Length) throw new ArgumentException("Option " + args[i] + " needs a value.");
                if (args[i] == "--data") dataFile = args[i + 1];
                else if (args[i] == "--urls") url = args[i + 1];
                else throw new ArgumentException("Unknown option " + args[i] + "; use --data FILE and --urls URL.");
            }

            var app = Create(dataFile, url);
            app.Start();
            Console.WriteLine("Competition server over " + dataFile + " listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }
}
