using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using RocketMan.Common;
using RocketMan.GameScene.GamePlay;
using RocketMan.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RocketMan.Tests
{
    /// <summary>
    /// Drives the scenes as the host builds them, through the engine stand-in's loop and the host's
    /// typed commands; the log lines ("♪ clip", "scene: NAME", "error: ...") are kept in Log.
    /// </summary>
    public abstract class Harness : IDisposable
    {
        protected readonly List<string> Log = new List<string>();

        static Harness()
        {
            SceneBuilders.Register();
        }

        protected Harness()
        {
            Engine.Log += Log.Add;
            PlayerPrefs.DeleteAll();
            RocketManWebService.BaseUrl = ScoreServer.Unreachable;
        }

        public void Dispose()
        {
            Engine.Log -= Log.Add;
        }

        protected void Load(string scene)
        {
            Engine.Start(scene);
        }

        /// <summary>Loads the game scene and waits out the countdown.</summary>
        protected void StartGame()
        {
            Load(RocketMan.Common.Scenes.GAME);
            Do("wait 3.4");
        }

        protected void Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Assert.Empty(Commands.Execute(command));
            }
        }

        protected static GameObject Find(string name) =>
            Engine.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        protected static string TextOf(string name) => Find(name)?.GetComponent<Text>().text;

        protected static bool IsShown(string name) => Find(name) != null;

        protected static IEnumerable<GameObject> Named(string name) =>
            Engine.SceneObjects.Where(g => g.name == name && g.activeInHierarchy);

        protected static GameObject Player => Find("Player");

        /// <summary>Runs that many frames (1/60 s each).</summary>
        protected void Frames(int count) => Do(FormattableString.Invariant($"wait {count / 60f}"));

        /// <summary>
        /// Puts power-ups of those types on the player, as if flown into; they are collected together at the next
        /// physics step, then two more frames let the game use them.
        /// </summary>
        protected void Collect(params PowerUpType[] types)
        {
            var prefabs = Find("PowerUpManager").GetComponent<PowerUpManager>().powerUpPrefabs;
            var clones = types.Select(type => UnityEngine.Object.Instantiate(
                prefabs.First(p => p.GetComponent<PowerUpController>().type == type), Player.transform.position, Quaternion.identity)).ToList();
            for (var i = 0; i < 3 && clones.Any(Engine.SceneObjects.Contains); i++)
            {
                Frames(1);
            }
            Frames(2);
        }

        /// <summary>Keeps the player flying at the top, unharmed, for the next 10 s: unlimited fuel, invincibility, Z held.</summary>
        protected void KeepFlying()
        {
            Collect(PowerUpType.UnlimitedFuel, PowerUpType.Invincibility);
            Do("press Z");
        }

        /// <summary>Keeps the player flying (KeepFlying every 8 s) in 0.1 s steps until done, or for that many seconds.</summary>
        protected void FlyUntil(Func<bool> done, float seconds)
        {
            for (var step = 0; !done() && step < seconds * 10; step++)
            {
                if (step % 80 == 0)
                {
                    KeepFlying();
                }
                Do("wait 0.1");
            }
        }

        /// <summary>The first number in an object's text ("Fuel: 075" gives 75).</summary>
        protected static float Number(string name) =>
            float.Parse(System.Text.RegularExpressions.Regex.Match(TextOf(name), @"\d+(\.\d+)?").Value, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Runs 0.1 s steps until the condition holds, failing after that many seconds.</summary>
        protected void WaitFor(Func<bool> condition, float seconds)
        {
            for (var waited = 0f; !condition() && waited < seconds; waited += 0.1f)
            {
                Do("wait 0.1");
            }
            Assert.True(condition(), $"not reached in {seconds} s");
        }
    }

    /// <summary>Addresses and calls for the stand-in score service.</summary>
    public static class ScoreServer
    {
        /// <summary>A local address where nothing listens.</summary>
        public const string Unreachable = "http://127.0.0.1:9/";

        private static readonly HttpClient _client = new HttpClient();

        /// <summary>POSTs a JSON body to a path of the service at baseUrl; returns the answer's JSON.</summary>
        public static JsonElement Post(string baseUrl, string path, object body)
        {
            var response = _client.PostAsJsonAsync(baseUrl + path, body).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return response.Content.ReadFromJsonAsync<JsonElement>().GetAwaiter().GetResult();
        }
    }

    /// <summary>A fresh, empty score service on a free localhost port, stopped on Dispose.</summary>
    public sealed class FreshScoreServer : IDisposable
    {
        private readonly WebApplication _app = ScoreService.Create(new[] { "--urls", "http://127.0.0.1:0" });

        public FreshScoreServer()
        {
            _app.StartAsync().GetAwaiter().GetResult();
            Url = _app.Urls.First() + "/";
        }

        public string Url { get; }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }
}
