// Stand-in for the profiling processing API (https://api.example/applicationapi/v1/apps/unreal-engine-profiler),
// served on loopback: uploads of captures, their combined profile data, charges and profiles.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ProfilerApi
{
    public sealed class ProfilerApiStandIn : IAsyncDisposable
    {
        private const string Root = "/applicationapi/v1/apps/unreal-engine-profiler";
        private readonly ConcurrentDictionary<string, byte[]> results = new ConcurrentDictionary<string, byte[]>();
        private WebApplication app;

        /// <summary>Billing is not rebuilt: a charge is refused as unpaid unless a test sets this.</summary>
        public bool Paid { get; set; }

        /// <summary>Starts on a free loopback port and returns the address that stands in for https://api.example.</summary>
        public async Task<string> StartAsync()
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            app = builder.Build();
            app.MapPost(Root + "/process", Process);
            app.MapGet(Root + "/users/{user}/location/{endpoint}", (string endpoint) =>
                results.TryGetValue(endpoint, out byte[] json) ? Results.Bytes(json, "application/json") : Results.NotFound());
            app.MapPost(Root + "/users/{user}/charge", () => Paid ? Results.Ok() : Results.StatusCode(StatusCodes.Status402PaymentRequired));
            app.MapGet(Root + "/users/{user}/profiles", (string user) => Results.Text(Profiles(user), "application/json"));
            await app.StartAsync();
            return app.Urls.First();
        }

        /// <summary>Builds the combined profile data of the uploaded capture: per frame row, its frame, game thread and GPU times.</summary>
        private async Task<IResult> Process(HttpRequest request)
        {
            IFormFile capture = (await request.ReadFormAsync()).Files["unreal_project"];
            if (capture == null) return Results.BadRequest();
            string[] rows = new StreamReader(capture.OpenReadStream()).ReadToEnd()
                .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            string[] header = rows[0].Split(',');
            var frames = rows.Skip(1).Select(row => row.Split(',')).Select((cells, frame) => (frame, cells))
                .ToDictionary(f => f.frame.ToString(), f => new[] { "FrameTime", "GameThreadTime", "GPUTime" }
                    .ToDictionary(stat => stat, stat => f.cells[Array.IndexOf(header, stat)]));
            string endpoint = Guid.NewGuid().ToString("N");
            results[endpoint] = JsonSerializer.SerializeToUtf8Bytes(new[] { frames });
            return Results.Json(new { endpoint });
        }

        private static string Profiles(string user)
        {
            using JsonDocument data = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "profiles.json")));
            return data.RootElement.TryGetProperty(user, out JsonElement profiles) ? profiles.GetRawText() : "[]";
        }

        public async ValueTask DisposeAsync()
        {
            if (app != null) await app.DisposeAsync();
        }
    }
}
