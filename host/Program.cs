// The host's part: loads MainMenuScene and runs the engine stand-in's loop from typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.Host
{
    public static class Commands
    {
        private const string HELP = "commands: click NAME | press KEY | release KEY | touch X Y | lift | tilt X | wait SECONDS | show | help | quit";

        public static void Main()
        {
            // Builders must be registered before Engine.Start, which looks up the scene's builder
            // by name. Log is hooked before Start so that the opening "scene:" line is printed.
            SceneBuilders.Register();
            Engine.Log += Console.WriteLine;
            Engine.Start(RocketMan.Common.Scenes.MAIN_MENU);
            Console.WriteLine(HELP);
            string line;
            // Ends at end of input or on a line that is exactly "quit" apart from surrounding
            // spaces; "quit now" falls to the default case and prints the help.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                foreach (var output in Execute(line))
                {
                    Console.WriteLine(output);
                }
            }
        }

        /// <summary>Runs one typed command; returns what it has to say (log lines print as they come).</summary>
        public static IEnumerable<string> Execute(string line)
        {
            // Runs of spaces give no empty words, so a blank line yields an empty array and
            // FirstOrDefault returns null.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words.FirstOrDefault())
                {
                    case null:
                        return new string[0];
                    case "click":
                        return Click(words[1]);
                    case "press":
                    case "release":
                        // The key name must match a KeyCode member exactly; an unknown name throws
                        // ArgumentException, which the catch turns into the help text.
                        Input.SetKey(Enum.Parse<KeyCode>(words[1]), words[0] == "press");
                        return new string[0];
                    case "touch":
                        var finger = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                        // Adds a finger to those already down, so two touch commands give two
                        // touches until lift clears them all.
                        Input.SetTouches(Input.touches.Select(t => t.position).Append(finger).ToArray());
                        return new string[0];
                    case "lift":
                        Input.SetTouches();
                        return new string[0];
                    case "tilt":
                        Input.acceleration = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0f, 0f);
                        return new string[0];
                    case "wait":
                        // Runs whole frames: wait 0.5 gives Math.Round(0.5 × 60) = 30 frames, and
                        // anything under half a frame runs none.
                        Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                        return new string[0];
                    case "show":
                        return Show();
                    default:
                        return new[] { HELP };
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                // Only a missing word or a value that will not parse ends up here; any other
                // exception propagates out of Main.
                return new[] { $"? {line.Trim()}", HELP };
            }
        }

        private static IEnumerable<string> Click(string name)
        {
            // One frame runs first, so objects woken by the last command have started and pending
            // destroys and scene loads are done before the lookup; it also advances time by 1/60
            // s.
            Engine.Frame();
            // Several objects share a name (each dialog has its own closeButton), so only active
            // ones with an interactable Button count, and the first in creation order wins.
            var button = Engine.SceneObjects.Where(g => g.name == name && g.activeInHierarchy)
                .Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.interactable);
            if (button == null)
            {
                return new[] { $"no clickable button {name}" };
            }
            try
            {
                button.onClick.Invoke();
            }
            catch (Exception e)
            {
                // An exception from a listener becomes one output line instead of ending the
                // command loop.
                return new[] { $"error: {e.GetType().Name}: {e.Message}" };
            }
            return new string[0];
        }

        /// <summary>Each active object with an enabled Text, a Button, an Image or a SpriteRenderer.</summary>
        public static IEnumerable<string> Show()
        {
            foreach (var go in Engine.SceneObjects.Where(g => g.activeInHierarchy).ToList())
            {
                var text = go.GetComponent<Text>();
                var button = go.GetComponent<Button>();
                var sprite = go.GetComponent<SpriteRenderer>();
                var image = go.GetComponent<Image>();
                // A button prints the caption of its child label, and the next branch skips Text
                // whose parent holds a Button so that the caption is not listed twice.
                if (button != null)
                {
                    yield return $"{go.name} [{go.GetComponentInChildren<Text>()?.text}] {(button.interactable ? "clickable" : "disabled")}";
                }
                else if (text != null && text.enabled && go.transform.parent?.GetComponent<Button>() == null)
                {
                    yield return $"{go.name}: {text.text.Replace("\n", " / ")}";
                }
                else if (image != null && image.enabled)
                {
                    yield return $"{go.name} (image{(image.sprite == null ? "" : " " + image.sprite.name)})";
                }
                else if (sprite != null && sprite.enabled)
                {
                    var state = go.GetComponent<Animator>()?.CurrentState;
                    yield return $"{go.name} at {go.transform.position}{(state == null ? "" : " " + state)}";
                }
            }
        }
    }
}
