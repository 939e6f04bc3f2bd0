using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using RocketMan.Common;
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
    public abstract class Harness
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
    }

    /// <summary>The stand-in score service, started in-process on a free localhost port.</summary>
    public static class ScoreServer
    {
        /// <summary>A local address where nothing listens.</summary>
        public const string Unreachable = "http://127.0.0.1:9/";

        private static string _url;

        public static string Url
        {
            get
            {
                if (_url == null)
                {
                    var app = ScoreService.Create(new[] { "--urls", "http://127.0.0.1:0" });
                    app.StartAsync().GetAwaiter().GetResult();
                    _url = app.Urls.First() + "/";
                }
                return _url;
            }
        }
    }
}
