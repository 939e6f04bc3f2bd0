// Stand-in for the game's score web service (RocketManWebService): an in-memory score table
// answering /scores/save, /scores/get and /leaderboard/get with the game's JSON models.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

ScoreService.Create(args).Run();

public static class ScoreService
{
    public const string DefaultUrl = "http://localhost:5080";

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration[WebHostDefaults.ServerUrlsKey]))
            builder.WebHost.UseUrls(DefaultUrl);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);

        var app = builder.Build();
        var entries = new Dictionary<string, Entry>();
        var gate = new object();
        int RankOf(float score) => 1 + entries.Values.Count(e => e.Score > score);

        app.MapPost("/scores/save", (SaveScoreRequest request) =>
        {
            if (request?.DeviceId == null) return Results.BadRequest();
            lock (gate)
            {
                float best = entries.TryGetValue(request.DeviceId, out var old)
                    ? System.Math.Max(old.Score, request.Score) : request.Score;
                entries[request.DeviceId] = new Entry(request.DeviceId, request.Country, request.PlayerInitials, best);
            }
            return Results.Json(new { });
        });

        app.MapPost("/scores/get", (DeviceRequest request) =>
        {
            lock (gate)
            {
                if (request?.DeviceId == null || !entries.TryGetValue(request.DeviceId, out var e))
                    return Results.BadRequest();
                return Results.Json(new GetScoreResponse(e.Country, e.PlayerInitials, RankOf(e.Score), entries.Count));
            }
        });

        app.MapPost("/leaderboard/get", (DeviceRequest request) =>
        {
            lock (gate)
            {
                var top = entries.Values
                    .OrderByDescending(e => e.Score).ThenBy(e => e.DeviceId, System.StringComparer.Ordinal)
                    .Take(10)
                    .Select(e => new LeaderboardEntry(RankOf(e.Score), e.DeviceId, e.PlayerInitials, e.Country, e.Score))
                    .ToArray();
                return Results.Json(new GetLeaderboardResponse(top));
            }
        });

        return app;
    }

    private sealed record Entry(string DeviceId, string Country, string PlayerInitials, float Score);
}

public sealed record SaveScoreRequest(string DeviceId, string Country, string PlayerInitials, float Score);
public sealed record DeviceRequest(string DeviceId);
public sealed record GetScoreResponse(string Country, string PlayerInitials, int Rank, int TotalEntries);
public sealed record LeaderboardEntry(int Rank, string DeviceId, string PlayerInitials, string Country, float Score);
public sealed record GetLeaderboardResponse(LeaderboardEntry[] Leaderboard);
