/*
 * Drives the game without a window by turning typed commands into fixed-length frames, key states
 * and pointer events on Host, and prints a text view of the screen on request. Boot registers
 * everything in Prefabs, loads the boot scene and steps three frames. After that, each Run call
 * parses one command line and advances the game by one or more frames of FrameTime. Every input
 * path ends in Frame, which sets the keys for that single frame, runs it and then clears them.
 * Pointer events go through Dispatch, which logs handler exceptions instead of letting them escape
 * and then runs one frame. Show keeps a per-source count so that each one-shot clip is reported
 * only once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.Inventory.Interface;
using Vellenia.GMTK23.Inventory.Items.Obstacles.Instances;
using Vellenia.GMTK23.Inventory.Items.Traps.Colliders;
using Vellenia.GMTK23.Levels;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.Puzzles;
using Vellenia.GMTK23.Room;
using Vellenia.GMTK23.UserInterface;
using Vellenia.UI.MVP.Presenters;

namespace Vellenia.GMTK23.Player
{
    /// <summary>
    /// Plays the game on the Unity stand-in: boots it from its GameLoader and runs typed commands.
    /// </summary>
    public class GamePlayer
    {
        /// <summary>
        /// Fixed step passed to every Host.RunFrame; wait and hold turn seconds into a frame count
        /// with it, e.g. "wait 2" gives round(2 / (1/30)) = 60 frames.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        private readonly TextWriter _output;
        /// <summary>
        /// For each audio source, how many entries of Host.OneShots Show has already printed, so a
        /// later show lists only clips played since the previous one.
        /// </summary>
        private readonly Dictionary<AudioSource, int> _shownOneShots = new();

        /// <summary>
        /// Only Boot calls this, so every player exists only after the prefabs are registered and
        /// the boot scene is loaded.
        /// </summary>
        private GamePlayer(TextWriter output)
        {
            _output = output;
        }

        /// <summary>Registers the prefabs and scenes, loads the boot scene and runs frames until the menu shows.</summary>
        public static GamePlayer Boot(TextWriter output)
        {
            // Must run before LoadScene, because Register is what registers the "Boot" scene and
            // creates the holder that parentless nodes go under.
            Prefabs.Register();
            SceneManager.LoadScene("Boot");
            var player = new GamePlayer(output);
            player.Frames(3);
            return player;
        }

        /// <summary>Runs one command: wait, click, key, hold, enter, exit, tap, point or show.</summary>
        public void Run(string command)
        {
            // Empty entries are dropped, so repeated spaces are harmless and a blank or all-space
            // command does nothing.
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }

            // Everything after the verb is rejoined with single spaces, so multi-word names work,
            // e.g. "click Play Again" looks up "Play Again".
            var name = string.Join(' ', words.Skip(1));
            // Each argument is parsed as an invariant-culture float, and non-numbers become NaN,
            // so the guards below can test counts and NaN directly; "hold Space 0.5" gives [NaN,
            // 0.5].
            var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
            // Case-insensitive parse, with unknown words becoming KeyCode.None; "hold Space 0.5"
            // gives [Space, None].
            var keys = words.Skip(1).Select(w => Enum.TryParse<KeyCode>(w, true, out var key) ? key : KeyCode.None).ToArray();
            // A case whose when-guard fails falls through to default and prints the usage line,
            // e.g. "wait -1", "wait abc" or "tap 10".
            switch (words[0])
            {
                // Needs exactly one non-negative number; NaN fails >= 0. "wait 0.1" rounds 0.1 /
                // 0.0333 to 3 frames.
                case "wait" when numbers.Length == 1 && numbers[0] >= 0:
                    Frames((int)Math.Round(numbers[0] / FrameTime));
                    break;
                case "click":
                    Click(name);
                    break;
                // Presses every listed key in one frame and releases them all in the next; a
                // single unknown key word rejects the whole command.
                case "key" when keys.Length > 0 && !keys.Contains(KeyCode.None):
                    Frame(keys, Array.Empty<KeyCode>());
                    Frame(Array.Empty<KeyCode>(), keys);
                    break;
                // Needs a key and a non-negative duration, and only the first key is held. "hold
                // Space 0.1" holds Space for 3 frames and then releases it in a fourth; 0 seconds
                // gives just the release frame.
                case "hold" when numbers.Length == 2 && keys[0] != KeyCode.None && numbers[1] >= 0:
                    for (var i = 0; i < Math.Round(numbers[1] / FrameTime); i++)
                    {
                        Frame(keys.Take(1), Array.Empty<KeyCode>());
                    }

                    Frame(Array.Empty<KeyCode>(), keys.Take(1));
                    break;
                case "enter" or "exit":
                    // The verb selects the event, and the rest of the line names the target.
                    Point(name, words[0] == "enter");
                    break;
                case "tap" when numbers.Length == 2 && !numbers.Any(float.IsNaN):
                    Tap(new Vector2(numbers[0], numbers[1]));
                    break;
                case "point" when numbers.Length == 2 && !numbers.Any(float.IsNaN):
                    // Moves the mouse and runs one frame without calling any pointer handler, so
                    // code that reads the mouse position during that frame sees the new value.
                    Host.MousePosition = new Vector3(numbers[0], numbers[1], 0f);
                    Frame();
                    break;
                case "show":
                    Show();
                    break;
                default:
                    _output.WriteLine($"Unknown command: {command} (wait SECONDS, click NAME, key KEY..., hold KEY SECONDS, enter NAME, exit NAME, tap X Y, point X Y, show)");
                    break;
            }
        }

        /// <summary>
        /// A count of zero or less runs nothing.
        /// </summary>
        private void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Null means no keys. Keys are cleared right after the frame, so a key that should stay
        /// down has to be passed again every frame, as hold does.
        /// </summary>
        private static void Frame(IEnumerable<KeyCode> held = null, IEnumerable<KeyCode> released = null)
        {
            Host.SetKeys(held ?? Array.Empty<KeyCode>(), released ?? Array.Empty<KeyCode>());
            Host.RunFrame(FrameTime);
            Host.SetKeys(Array.Empty<KeyCode>(), Array.Empty<KeyCode>());
        }

        /// <summary>
        /// Active roots, then every active transform beneath them in depth-first order; this order
        /// decides which match Find returns first.
        /// </summary>
        private static IEnumerable<GameObject> ActiveObjects() => Host.Roots.Where(r => r.activeInHierarchy)
            .SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject);

        /// <summary>The component T on the active object of that name, or on the item button whose icon is named so.</summary>
        private T Find<T>(string name) where T : class
        {
            // Matches either the object name or its Label, and the first object in hierarchy order
            // that carries T wins, so with duplicate names the earlier one is used. When nothing
            // matches, the result is null after a message.
            var found = ActiveObjects().Where(o => o.name == name || Label(o) == name)
                .Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
            if (found == null)
            {
                _output.WriteLine($"No active {typeof(T).Name} named {name}");
            }

            return found;
        }

        /// <summary>
        /// For an ItemButton, the name is the sprite name of the first Image under it that has a
        /// sprite, and this can be null. For any other object it is the object name.
        /// </summary>
        private static string Label(GameObject gameObject) =>
            gameObject.GetComponent<ItemButton>() != null
                ? gameObject.GetComponentsInChildren<Image>().Select(i => i.sprite).FirstOrDefault(s => s != null)?.name
                : gameObject.name;

        /// <summary>
        /// Runs no frame when the button is missing or not interactable, so a failed click leaves
        /// game time unchanged.
        /// </summary>
        private void Click(string name)
        {
            var button = Find<Button>(name);
            if (button == null)
            {
                return;
            }

            if (!button.interactable)
            {
                _output.WriteLine($"{name} is not interactable");
                return;
            }

            // The click carries the current mouse position, which point or tap may have set.
            Dispatch(() => button.OnPointerClick(Host.Pointer(Input.mousePosition)));
        }

        private void Point(string name, bool enter)
        {
            if (enter)
            {
                // If Find returns null, ?. skips the call, but Dispatch still runs a frame.
                Dispatch(() => Find<IPointerEnterHandler>(name)?.OnPointerEnter(Host.Pointer(Input.mousePosition)));
            }
            else
            {
                Dispatch(() => Find<IPointerExitHandler>(name)?.OnPointerExit(Host.Pointer(Input.mousePosition)));
            }
        }

        /// <summary>
        /// Down handlers are gathered after the mouse moves. When there are none, a message is
        /// printed, but the tap is still dispatched and a frame runs.
        /// </summary>
        private void Tap(Vector2 position)
        {
            Host.MousePosition = position;
            var down = Host.ActiveHandlers<IPointerDownHandler>();
            if (down.Count == 0)
            {
                _output.WriteLine("Nothing takes a tap now");
            }

            Dispatch(() =>
            {
                down.ForEach(h => h.OnPointerDown(Host.Pointer(position)));
                // Up handlers are queried only after every down call, so the set reflects any
                // changes those calls made.
                Host.ActiveHandlers<IPointerUpHandler>().ForEach(h => h.OnPointerUp(Host.Pointer(position)));
            });
        }

        /// <summary>Hands an event to the game, logging what it throws as Unity's event system does, then runs a frame.</summary>
        private static void Dispatch(Action handle)
        {
            // Exceptions are logged through Debug.LogError and swallowed, so a failing handler
            // does not end the command. The frame after the try/catch runs either way.
            try
            {
                handle();
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
            }

            Frame();
        }

        /// <summary>Prints the screen as text: UI, camera, rooms, NPCs and audio.</summary>
        private void Show()
        {
            // The context root is left out of the roots list because its presenters are printed
            // separately below.
            var context = GameContext.Instance.gameObject;
            var roots = Host.Roots.Where(r => r.activeInHierarchy && r != context).ToList();
            _output.WriteLine($"== Scene: {string.Join(", ", roots.Select(r => r.name))}");
            // Each presenter under the context is printed as a UI tree; OfType<Component> gives
            // access to its transform.
            foreach (var presenter in context.GetComponentsInChildren<IPresenter>().OfType<Component>())
            {
                ShowUi(presenter.transform, 1);
            }

            // Every other active root with a RectTransform, such as a canvas, is printed as a UI
            // tree too.
            roots.Where(r => r.GetComponent<RectTransform>() != null).ToList().ForEach(r => ShowUi(r.transform, 1));
            var camera = Camera.main;
            if (camera != null)
            {
                _output.WriteLine($"Camera at {camera.transform.position}");
            }

            // The level map is printed only when both a root with a LevelWatcher and a main camera
            // exist, because its screen coordinates come from the camera.
            var level = roots.Select(r => r.GetComponent<LevelWatcher>()).FirstOrDefault(l => l != null);
            if (level != null && camera != null)
            {
                ShowLevel(level, camera);
            }

            foreach (var source in GameContext.GetService<AudioManager>().GetComponentsInChildren<AudioSource>())
            {
                // A source seen for the first time leaves shown at 0.
                _shownOneShots.TryGetValue(source, out var shown);
                // Skips clips printed earlier: if 2 were shown and 5 are recorded now, the last 3
                // are printed and 5 is stored.
                var oneShots = Host.OneShots(source).Skip(shown).Select(c => c.name).ToList();
                _shownOneShots[source] = shown + oneShots.Count;
                var state = source.isPlaying ? "playing" : "stopped";
                var clip = source.clip != null ? $"{source.clip.name} ({state}{(source.loop ? ", loop" : "")})" : "-";
                _output.WriteLine($"Audio {source.name}: {clip}{(oneShots.Count > 0 ? "; played " + string.Join(", ", oneShots) : "")}");
            }
        }

        private void ShowUi(Transform node, int depth)
        {
            var gameObject = node.gameObject;
            // An inactive node is skipped together with its whole subtree.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            var parts = new List<string>();
            var text = gameObject.GetComponent<TextMeshProUGUI>();
            if (text != null)
            {
                parts.Add($"\"{text.text}\"");
            }

            var button = gameObject.GetComponent<Button>();
            if (button != null)
            {
                parts.Add(button.interactable ? "button" : "button, not interactable");
            }

            var bar = gameObject.GetComponent<ProgressBar>();
            if (bar != null)
            {
                parts.Add($"bar {Fill(bar)}");
            }

            // Presenters, placing graphics and the node named "Fade" are listed even without text,
            // with their Image alpha when they have one, or "shown" otherwise.
            if (gameObject.GetComponent<IPresenter>() != null || gameObject.GetComponent<PlacingGraphic>() != null || gameObject.name == "Fade")
            {
                parts.Add(gameObject.GetComponent<Image>() is { } image ? $"alpha {image.color.a:0.##}" : "shown");
            }

            // A node with nothing to report prints no line, but its children are still visited at
            // depth + 1, so indentation follows hierarchy depth.
            if (parts.Count > 0)
            {
                _output.WriteLine($"{new string(' ', depth * 2)}{Label(gameObject)}: {string.Join(", ", parts)}");
            }

            // Recursion stops at a button, so the texts and icons inside it are not listed
            // separately.
            for (var i = 0; i < node.childCount && button == null; i++)
            {
                ShowUi(node.GetChild(i), depth + 1);
            }
        }

        /// <summary>
        /// Reads the first child as the fill and prints sizeDelta.x + sizeDelta.y over the bar's
        /// rect width; a 50 by 0 fill on a 100-wide bar prints "50/100".
        /// </summary>
        private static string Fill(ProgressBar bar)
        {
            var rect = (RectTransform)bar.transform;
            var fill = (RectTransform)rect.GetChild(0);
            return $"{fill.sizeDelta.x + fill.sizeDelta.y:0}/{rect.rect.width:0}";
        }

        private void ShowLevel(LevelWatcher level, Camera camera)
        {
            // Pixels per world unit, since the screen height spans twice the orthographic size; a
            // 600 px screen at size 5 gives 60.
            var pixels = Screen.height / (2f * camera.orthographicSize);
            foreach (var room in level.GetComponentsInChildren<RoomManager>())
            {
                var origin = room.transform.position;
                // Centre of cell (0, 0) relative to the camera, in pixels. With an 800x600 screen,
                // 60 px per unit, origin (0,0,0) and the camera at (5,5), this gives -270, so the
                // line reads "(130 + 60x, 30 + 60y)".
                var screen = (origin + new Vector3(0.5f, 0.5f, 0f) - camera.transform.position) * pixels;
                _output.WriteLine($"{room.name}{(room == level.RoomManager ? " (current)" : "")}: cell (x, y) is at screen " +
                                  $"({Screen.width / 2f + screen.x:0} + {pixels:0}x, {Screen.height / 2f + screen.y:0} + {pixels:0}y)");
                var cells = new Dictionary<Vector2Int, char>();
                foreach (var roomObject in room.GetComponentsInChildren<RoomObject>())
                {
                    // When two room objects fall in the same cell, the one visited later
                    // overwrites the earlier one.
                    cells[Layout.ConvertToGrid(roomObject.transform.localPosition)] = Symbol(roomObject);
                }

                // The grid is taken as square, and its side comes from the largest coordinate of
                // any room object; a wall at 9 gives size 10.
                var size = cells.Keys.Max(c => Math.Max(c.x, c.y)) + 1;
                // NPCs are drawn as '@' over whatever symbol is in their cell, but only when they
                // stand inside the grid. A null NpcManager means no NPCs.
                foreach (var npc in level.NpcManager?.Characters ?? new List<INpcCharacter>())
                {
                    var cell = Layout.ConvertToGrid(npc.Position - origin);
                    if (cell.x >= 0 && cell.y >= 0 && cell.x < size && cell.y < size)
                    {
                        cells[cell] = '@';
                    }
                }

                // Rows are printed from the highest y down, so the output has the same orientation
                // as the text maps in Levels.
                for (var y = size - 1; y >= 0; y--)
                {
                    _output.WriteLine("  " + new string(Enumerable.Range(0, size)
                        .Select(x => cells.TryGetValue(new Vector2Int(x, y), out var c) ? c : '.').ToArray()));
                }

                // Covers every bar in the room, such as puzzle progress or barricade health, and
                // locates each one by the RoomObject above it.
                foreach (var bar in room.GetComponentsInChildren<ProgressBar>())
                {
                    var cell = Layout.ConvertToGrid(bar.GetComponentInParent<RoomObject>().transform.localPosition);
                    _output.WriteLine($"  {bar.name} of cell {cell}: bar {Fill(bar)}");
                }
            }

            foreach (var npc in level.NpcManager?.Characters ?? new List<INpcCharacter>())
            {
                // Checks run in order: inactive reads waiting, then solving, then zero speed reads
                // stopped, then walking; anything else is idle.
                var state = !npc.IsActive ? "waiting" : npc.IsSolvingPuzzle ? "solving" : npc.CurrentMovementSpeed == 0 ? "stopped"
                    : npc.IsWalking ? "walking" : "idle";
                // Only active children are searched, so the stats text and bars appear only while
                // the NPC's stats canvas is active.
                var stats = ((Component)npc).GetComponentsInChildren<TextMeshProUGUI>().FirstOrDefault();
                var screen = (npc.Position - camera.transform.position) * pixels;
                _output.WriteLine($"NPC {((Component)npc).name} at {npc.Position}, screen ({Screen.width / 2f + screen.x:0}, {Screen.height / 2f + screen.y:0}): " +
                                  $"{state}, speed {npc.CurrentMovementSpeed:0.##}" +
                                  (stats != null ? $", stats \"{stats.text}\" " + string.Join(" ", ((Component)npc)
                                      .GetComponentsInChildren<ProgressBar>().Where(b => b.name != "Stun").Select(b => $"{b.name} {Fill(b)}")) : ""));
            }
        }

        /// <summary>
        /// The door puzzle test comes before the general puzzle case because a door puzzle is also
        /// a puzzle. A tier prints as '1' plus its index, the reverse of how Levels reads digits
        /// ('7' becomes tier index 6 and back to '7'). Types not listed print 'P' for a pit trap
        /// and 'G' otherwise.
        /// </summary>
        private static char Symbol(RoomObject roomObject) => roomObject.Type switch
        {
            RoomObjectType.Wall => '#',
            RoomObjectType.Spawner => 'S',
            RoomObjectType.Puzzle when roomObject.GetComponent<DoorPuzzle>() != null => 'D',
            RoomObjectType.Puzzle => (char)('1' + (int)roomObject.GetComponent<IPuzzle>().Tier),
            RoomObjectType.PuzzleDoor => roomObject.GetComponent<PuzzleDoor>().Opened ? '/' : 'd',
            RoomObjectType.RoomDoor => 'R',
            RoomObjectType.ExitDoor => 'E',
            RoomObjectType.Obstacle => 'B',
            _ => roomObject.GetComponent<PitTrapCollider>() != null ? 'P' : 'G',
        };
    }
}
