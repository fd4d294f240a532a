/*
 * Builds all game content in code and registers it with Host by name: the boot scene, the game
 * context, the presenters (labelled "Presenters"), the menu, game-over and room scenes, and the
 * music and SFX resources. A node created without a parent goes under one inactive holder that
 * survives scene loads, so templates stay inactive until they are instantiated. Add creates a
 * component and assigns named fields through Host.Set, which is how private serialized fields get
 * wired. Register has to run before any other builder, because it creates the holder those
 * builders parent to.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using MPUIKIT;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Vellenia.GameCore.Config;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Audio.Music;
using Vellenia.GMTK23.Audio.SFX;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Inventory;
using Vellenia.GMTK23.Inventory.Interface;
using Vellenia.GMTK23.Inventory.Items;
using Vellenia.GMTK23.Inventory.Items.Instant;
using Vellenia.GMTK23.Inventory.Items.Obstacles;
using Vellenia.GMTK23.Inventory.Items.Obstacles.Instances;
using Vellenia.GMTK23.Inventory.Items.Traps;
using Vellenia.GMTK23.Inventory.Items.Traps.Colliders;
using Vellenia.GMTK23.Levels;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.NPCs.Interface;
using Vellenia.GMTK23.Presenters;
using Vellenia.GMTK23.Room;
using Vellenia.GMTK23.Scenes;
using Vellenia.GMTK23.UserInterface;
using Vellenia.PauseSystem;
using Vellenia.Timers;
using Vellenia.UI.MVP;
using Object = UnityEngine.Object;

namespace Vellenia.GMTK23.Player
{
    /// <summary>
    /// What the game's scene and prefab files would hold, built in code under an inactive holder and registered
    /// with the Unity stand-in: the boot scene, the "Game Context", the presenters, the scenes and the levels.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Parent for nodes created without one. It stays null until Register runs, and before that
        /// a parentless node would end up at the scene root.
        /// </summary>
        internal static Transform Holder;

        public static void Register()
        {
            var holder = new GameObject("Prefabs");
            // The holder is deactivated before anything is parented to it, so every template is
            // inactive in the hierarchy from the start.
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
            Holder = holder.transform;

            var loader = Node("Game Loader");
            loader.Add<GameLoader>(("_gameLoadingSetup", ScriptableObject.CreateInstance<GameLoadingSetup>()));
            Host.RegisterScene("Boot", loader);
            Host.RegisterAddressable("Game Context", GameContext());
            // Each presenter is registered under its object name, which Presenter<T> sets to the
            // presenter's type name.
            foreach (var presenter in new[] { Menu(), Instructions(), Hud(), Pause(), GameOver() })
            {
                Host.RegisterAddressable(presenter.name, presenter, "Presenters");
            }

            Host.RegisterScene("Menu", Node("Menu Scene").Add<MenuSceneManager>().gameObject);
            Host.RegisterScene("GameOver", Node("Game Over Scene").Add<GameOverSceneManager>().gameObject);
            // The room scene is registered with all five roots that RoomScene returns.
            Host.RegisterScene("Room", RoomScene());
            Host.RegisterResource("MusicAssets", Node("Music Assets").Add<MusicAssets>().gameObject);
            Host.RegisterResource("SFXAssets", Node("SFX Assets").Add<SFXAssets>().gameObject);
        }

        internal static GameObject Node(string name, Transform parent = null, bool ui = false)
        {
            // With ui set, a RectTransform is added at creation, so later casts to RectTransform
            // hold.
            var node = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // Passing false keeps local values, so positions set afterwards are relative to the
            // parent.
            node.transform.SetParent(parent ?? Holder, false);
            return node;
        }

        /// <summary>
        /// Fields are assigned in the order given, after the component is added; each name is a
        /// field name as Host.Set resolves it on that component.
        /// </summary>
        internal static T Add<T>(this GameObject gameObject, params (string Field, object Value)[] fields) where T : Component
        {
            var component = gameObject.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                Host.Set(component, field, value);
            }

            return component;
        }

        internal static Vector3 At(float x, float y, float z = 0f) => new(x, y, z);

        private static T Asset<T>(string name) where T : Object => Host.Asset<T>(name);

        private static TextMeshProUGUI Text(Transform parent, string name, string text = "") =>
            Node(name, parent, true).Add<TextMeshProUGUI>(("_text", text));

        private static Button Button(Transform parent, string name, Object target, string method)
        {
            var node = Node(name, parent, true);
            node.Add<Image>();
            var button = node.Add<Button>();
            // The click is wired as a persistent listener that calls the named method on the
            // target.
            Host.AddPersistentListener(button.onClick, target, method);
            return button;
        }

        /// <summary>
        /// Max and initial value are equal, so every bar starts full. The Fill node is the bar's
        /// only child, which is what GamePlayer.Fill reads as child 0.
        /// </summary>
        internal static ProgressBar Bar(Transform parent, string name, int max, Vector3 position)
        {
            var node = Node(name, parent, true);
            node.transform.localPosition = position;
            var rect = (RectTransform)node.transform;
            // The bar is 100 by 10, so with default anchors its rect width is 100, the denominator
            // GamePlayer prints.
            rect.sizeDelta = new Vector2(100f, 10f);
            var fill = Node("Fill", node.transform, true).transform;
            return node.Add<ProgressBar>(("_maxValue", max), ("_initialValue", max), ("_rectTransform", rect), ("_fillerTransform", fill));
        }

        private static GameConfig Config(string name, LogLevel level)
        {
            var config = ScriptableObject.CreateInstance<GameConfig>();
            config.name = name;
            config.MinimalLogLevel = level;
            config.LoggerType = LoggerType.ConsoleLogger;
            return config;
        }

        private static GameObject GameContext()
        {
            var root = Node("Game Context");
            // The editor and test-build configs log at Debug, and production logs at Information;
            // all of them use the console logger.
            var context = root.Add<Context>(
                ("_editorConfiguration", Config("Editor", LogLevel.Debug)),
                ("_testBuildConfiguration", Config("Test Build", LogLevel.Debug)),
                ("_productionBuildConfiguration", Config("Production", LogLevel.Information)));
            // The managers share the context root and are handed to the context through its
            // properties.
            context.GameStateManager = root.Add<GameStateManager>();
            context.Mediator = root.Add<Mediator>();
            context.MvpManager = root.Add<MvpManager>();
            context.TimerManager = root.Add<TimerManager>();
            context.LevelManager = root.Add<LevelManager>(("_levelPrefabs", Levels.Build()));

            AudioSource Source(string name) => Node(name, root.transform).Add<AudioSource>();
            // FXSound is a non-public nested type, so entries are built by reflection. Each entry
            // is stored at the index equal to its enum value, which requires the values to run
            // from 0 without gaps.
            var soundType = typeof(AudioManager).GetNestedType("FXSound", BindingFlags.NonPublic);
            var sounds = Array.CreateInstance(soundType, Enum.GetValues<AudioManager.FXSounds>().Length);
            foreach (var sound in Enum.GetValues<AudioManager.FXSounds>())
            {
                var entry = Activator.CreateInstance(soundType);
                soundType.GetField("Sound").SetValue(entry, sound);
                // Each sound's clip is the asset named after the enum member.
                soundType.GetField("Clip").SetValue(entry, Asset<AudioClip>(sound.ToString()));
                sounds.SetValue(entry, (int)sound);
            }

            // Each NPC gets its own audio source, named to match one of the four NPC prefabs built
            // in RoomScene.
            context.AudioManager = root.Add<AudioManager>(
                ("_musicPlayer", Source("Music")), ("_fxPlayer", Source("FX")),
                ("_npc1", Source("James")), ("_npc2", Source("Joseph")),
                ("_npc3", Source("Jennifer")), ("_npc4", Source("Jasmine")),
                ("_fxSounds", sounds), ("_levelMusic", Asset<AudioClip>("Level Music")));
            return root;
        }

        /// <summary>
        /// The root is a UI node named after the presenter type, and that name becomes its
        /// addressable key.
        /// </summary>
        private static GameObject Presenter<T>() where T : Component
        {
            var root = Node(typeof(T).Name, null, true);
            root.Add<T>();
            return root;
        }

        private static GameObject Menu()
        {
            var root = Presenter<MenuPresenter>();
            var menu = root.GetComponent<MenuPresenter>();
            var menuPanel = Node("Menu Panel", root.transform, true);
            Button(menuPanel.transform, "Play", menu, nameof(MenuPresenter.OnPlayClick));
            Button(menuPanel.transform, "About Us", menu, nameof(MenuPresenter.OnAboutUsClick));
            Button(menuPanel.transform, "Instructions", menu, nameof(MenuPresenter.OnInstructionsClick));
            Button(menuPanel.transform, "Exit", menu, nameof(MenuPresenter.OnExitClick));
            var aboutPanel = Node("About Panel", root.transform, true);
            Text(aboutPanel.transform, "About", "Made by Vellenia for the GMTK Game Jam 2023");
            Button(aboutPanel.transform, "Back", menu, nameof(MenuPresenter.OnBackClick));
            // The about panel starts hidden, and both panels are handed to the presenter so it can
            // switch between them.
            aboutPanel.SetActive(false);
            Host.Set(menu, "_menuPanel", menuPanel);
            Host.Set(menu, "_aboutUsPanel", aboutPanel);
            return root;
        }

        private static GameObject Instructions()
        {
            var root = Presenter<InstructionsPresenter>();
            Text(root.transform, "Instructions", "Keep the four escapers in the room until the time runs out.");
            Button(root.transform, "Back", root.GetComponent<InstructionsPresenter>(), nameof(InstructionsPresenter.OnBack));
            return root;
        }

        private static GameObject Pause()
        {
            var root = Presenter<PausePresenter>();
            var pause = root.GetComponent<PausePresenter>();
            Button(root.transform, "Resume", pause, nameof(PausePresenter.OnResume));
            Button(root.transform, "Quit", pause, nameof(PausePresenter.OnQuit));
            return root;
        }

        private static GameObject GameOver()
        {
            var root = Presenter<GameOverPresenter>();
            var gameOver = root.GetComponent<GameOverPresenter>();
            // The Play Again button is also stored on the presenter as well as being wired to
            // PlayAgain.
            Host.Set(gameOver, "_playAgainButton", Button(root.transform, "Play Again", gameOver, nameof(GameOverPresenter.PlayAgain)));
            return root;
        }

        private static GameObject Hud()
        {
            var root = Presenter<HudPresenter>();
            // The item button template is created under the holder rather than the HUD, so it
            // exists only as a prefab for the presenter. GamePlayer labels its copies by the icon
            // sprite name.
            var itemButton = Node("Item Button", null, true);
            var icon = Node("Icon", itemButton.transform, true).Add<Image>();
            itemButton.Add<ItemButton>(("_button", itemButton.Add<Button>()), ("_mpImage", itemButton.Add<MPImage>()),
                ("_iconObject", icon), ("_activeColor", Color.green));
            var placing = Node("Placing Graphic", root.transform, true);
            var tooltip = Node("Tooltip", root.transform, true);
            tooltip.Add<Tooltip>(("_title", Text(tooltip.transform, "Title")),
                ("_description", Text(tooltip.transform, "Description")), ("_price", Text(tooltip.transform, "Price")));
            // The tooltip starts hidden.
            tooltip.SetActive(false);
            var hud = root.GetComponent<HudPresenter>();
            Host.Set(hud, "_itemButtonPrefab", itemButton);
            Host.Set(hud, "_itemButtonsParent", Node("Items", root.transform, true).transform);
            Host.Set(hud, "_placingGraphic", placing.Add<PlacingGraphic>());
            Host.Set(hud, "_timeText", Text(root.transform, "Time"));
            Host.Set(hud, "_coins", Text(root.transform, "Coins"));
            Host.Set(hud, "_toolTip", tooltip.GetComponent<Tooltip>());
            return root;
        }

        private static GameObject[] RoomScene()
        {
            var scene = Node("Room Scene");
            // These are the coin recharge interval, the amount per recharge and the amount per
            // puzzle.
            var inventory = Node("Inventory").Add<InventoryManager>(("_coinsRechargeTime", 5),
                ("_coinsRechargeAmount", 1), ("_coinsRechargeAmountPerPuzzle", 2));
            // Each Item gets a price, a title that also names its icon sprite, and a tooltip
            // description; traps and obstacles also get a placed prefab.
            Item<Barricade>(inventory, 3, "Barricade", "Blocks a cell until an escaper punches it down.",
                ("_obstaclePrefab", Placed<BarricadeInstance>("Barricade Instance", RoomObjectType.Obstacle)));
            Item<Pit>(inventory, 2, "Pit", "Holds the escaper that steps in for 20 s.",
                ("_prefab", Placed<PitTrapCollider>("Pit Trap", RoomObjectType.Trap)));
            Item<StickyGlue>(inventory, 2, "StickyGlue", "Each glue halves an escaper's speed.",
                ("_prefab", Placed<StickyGlueCollider>("Sticky Glue", RoomObjectType.Trap)), ("_charges", 3));
            Item<Freeze>(inventory, 3, "Freeze", "Stuns one escaper for 10 s.");
            Item<Earthquake>(inventory, 5, "Earthquake", "Stuns every escaper for 5 s.");
            Item<Shock>(inventory, 2, "Shock", "Resets the puzzle an escaper is solving.");

            // Each NPC takes logic, mobility and strength in that order, and each value fits the
            // 10-step bars built in Npc.
            var npcs = Node("NPCs").Add<NpcManager>(("_npcPrefabs", new[]
            {
                Npc("James", 7, 5, 5), Npc("Joseph", 5, 6, 6), Npc("Jennifer", 6, 5, 4), Npc("Jasmine", 4, 7, 5),
            }));

            var cameraObject = Node("Main Camera");
            cameraObject.tag = "MainCamera";
            // The camera starts over (5, 5), the centre of a 10-row room at the origin, with z
            // -10.
            cameraObject.transform.localPosition = At(5f, 5f, -10f);
            var camera = cameraObject.Add<Camera>();
            var cameraMovement = cameraObject.Add<CameraMovement>();

            var canvas = Node("Canvas", null, true);
            // Each screen-edge trigger moves the camera along one axis in one direction.
            foreach (var (name, axis, direction) in new[]
                     {
                         ("Left Edge", TriggerMovement.Axis.Horizontal, TriggerMovement.Direction.Negative),
                         ("Right Edge", TriggerMovement.Axis.Horizontal, TriggerMovement.Direction.Positive),
                         ("Top Edge", TriggerMovement.Axis.Vertical, TriggerMovement.Direction.Positive),
                         ("Bottom Edge", TriggerMovement.Axis.Vertical, TriggerMovement.Direction.Negative),
                     })
            {
                Node(name, canvas.transform, true).Add<TriggerMovement>(("_cameraMovement", cameraMovement),
                    ("_axis", axis), ("_direction", direction));
            }

            // The fade image is opaque black, and ShowUi reports its alpha because of the "Fade"
            // name.
            var fade = Node("Fade", canvas.transform, true).Add<MPImage>(("color", new Color(0f, 0f, 0f)));
            scene.Add<RoomSceneManager>(("_inventoryManager", inventory), ("_npcManager", npcs), ("_camera", camera), ("_mpImage", fade));
            return new[] { scene, inventory.gameObject, npcs.gameObject, cameraObject, canvas };
        }

        private static void Item<T>(InventoryManager inventory, int price, string title, string description,
            params (string, object)[] fields) where T : ItemBase
        {
            // The caller's fields come first, then the icon sprite named after the title, then the
            // price.
            var item = Node(title, inventory.transform).Add<T>(fields.Append(("_icon", Asset<Sprite>(title)))
                .Append(("_price", price)).ToArray());
            // The tooltip gets the price as a string.
            inventory.TooltipItems.Add(new TooltipData { Item = item, Title = title, Description = description, Price = price.ToString() });
        }

        private static GameObject Placed<T>(string name, RoomObjectType type) where T : Component
        {
            var placed = Node(name);
            placed.Add<RoomObject>(("_type", type));
            placed.Add<SpriteRenderer>(("sprite", Asset<Sprite>(name)));
            // Placed objects get a half-cell trigger collider.
            placed.Add<BoxCollider2D>(("isTrigger", true), ("size", new Vector2(0.5f, 0.5f)));
            // Only the barricade gets a progress bar, a 500-point health bar; other placed types
            // get the component with no fields set.
            if (typeof(T) == typeof(BarricadeInstance))
            {
                placed.Add<T>(("_progressBar", Bar(placed.transform, "Health", 500, At(0f, 0.6f))));
            }
            else
            {
                placed.Add<T>();
            }

            return placed;
        }

        private static GameObject Npc(string name, int logic, int mobility, int strength)
        {
            var npc = Node(name);
            var renderer = Node("Renderer", npc.transform);
            renderer.Add<SpriteRenderer>(("sprite", Asset<Sprite>(name)));
            var body = Node("Body", npc.transform);
            // The body carries the "NPC" tag and collider, apart from the Renderer child that
            // holds the sprite and animator.
            body.tag = "NPC";
            body.Add<BoxCollider2D>(("size", new Vector2(0.6f, 0.6f)));
            var stats = Node("Stats", npc.transform, true);
            stats.transform.localPosition = At(0f, 1f);
            // The stats canvas holds a name text and three 10-step bars; GamePlayer reads these
            // while the canvas is active.
            var statsView = stats.Add<NpcStatsView>(("_canvas", stats), ("_name", Text(stats.transform, "Name")),
                ("_logic", Bar(stats.transform, "Logic", 10, At(0f, 0.2f))),
                ("_mobility", Bar(stats.transform, "Mobility", 10, At(0f, 0.4f))),
                ("_strength", Bar(stats.transform, "Strength", 10, At(0f, 0.6f))));
            // The Stun bar sits on the NPC root rather than the stats canvas, and GamePlayer
            // leaves it out of the printed stats.
            npc.Add<NpcCharacter>(("_attributes", new NpcAttributes { Logic = logic, Mobility = mobility, Strength = strength }),
                ("_progressBar", Bar(npc.transform, "Stun", 10, At(0f, 0.5f))), ("_npcStatsView", statsView),
                ("_statsViewTrigger", body.Add<StatsViewTrigger>()), ("_rendererTransform", renderer.transform),
                ("_animator", renderer.Add<Animator>()));
            return npc;
        }
    }
}
