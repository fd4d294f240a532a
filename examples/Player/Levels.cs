/*
 * Builds the level prefabs in code: one puzzle tier config shared by every puzzle, then for each
 * level a LevelWatcher node with one room child per text map. Room turns each non-'.' character
 * into a cell object that has a RoomObject of the mapped type and a sprite named after that type.
 * Puzzles, puzzle doors, room doors and exit doors get extra components. A map's row r becomes
 * grid y = size - 1 - r, so the top text row is the highest y. The door puzzle is linked to the
 * puzzle door only after the whole map is read, because the two can appear in either order.
 */
using UnityEngine;
using UnityStandIn;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.Levels;
using Vellenia.GMTK23.Puzzles;
using Vellenia.GMTK23.Room;

namespace Vellenia.GMTK23.Player
{
    /// <summary>
    /// The level prefabs, their rooms read from text maps (top row first): '#' wall, 'S' spawner, '1'-'9' timer
    /// puzzle of that tier, 'D' door puzzle opening the puzzle door 'd', 'R' room door, 'E' exit door.
    /// </summary>
    internal static class Levels
    {
        /// <summary>
        /// Every map must be square, because Room uses the row count as both width and height and
        /// reads that many columns in each row.
        /// </summary>
        private static readonly string[] FirstRoom =
        {
            "##########",
            "#........#",
            "#.1....2.#",
            "#........#",
            "#........#",
            "#........R",
            "#........#",
            "#...S....#",
            "#........#",
            "##########",
        };

        /// <summary>
        /// A wall row holding puzzle door 'd' splits the room; the spawner and door puzzle are
        /// below it, and the tier-9 puzzle and exit are above it.
        /// </summary>
        private static readonly string[] SecondRoom =
        {
            "######E###",
            "#.9......#",
            "#........#",
            "####d#####",
            "#........#",
            "#........#",
            "#.D......#",
            "#...S....#",
            "#........#",
            "##########",
        };

        private static readonly string[] LastRoom =
        {
            "#####E####",
            "#........#",
            "#........#",
            "#........#",
            "#...7....#",
            "#........#",
            "#........#",
            "#...S....#",
            "#........#",
            "##########",
        };

        internal static GameObject[] Build()
        {
            var config = ScriptableObject.CreateInstance<PuzzleTierConfig>();
            config.name = "Puzzle Tier Config";
            // The index in this array is the tier index, so Tier1 gets 5 and the ninth tier gets
            // 60.
            var times = new[] { 5, 8, 12, 16, 27, 35, 45, 55, 60 };
            config.TierTimes = new PuzzleTierTime[times.Length];
            for (var tier = 0; tier < times.Length; tier++)
            {
                config.TierTimes[tier] = new PuzzleTierTime { Tier = (PuzzleTier)tier, TimeToSolve = times[tier] };
            }

            // The arguments are starting energy, base time and difficulty; the first level has two
            // rooms and the second has one.
            return new[]
            {
                Level("Level 1", 5, 40f, 0, config, FirstRoom, SecondRoom),
                Level("Level 2", 5, 36f, 1, config, LastRoom),
            };
        }

        private static GameObject Level(string name, int energy, float time, int difficulty, PuzzleTierConfig config, params string[][] rooms)
        {
            var level = Prefabs.Node(name);
            level.Add<LevelWatcher>(("_startingEnergy", energy), ("_baseTime", time), ("_difficulty", difficulty));
            for (var i = 0; i < rooms.Length; i++)
            {
                // Room i sits at x = 12 * i, which leaves a 2-unit gap between 10-wide rooms.
                Room(level.transform, $"Room {i + 1}", rooms[i], Prefabs.At(i * 12f, 0f), config);
            }

            return level;
        }

        private static void Room(Transform level, string name, string[] map, Vector3 offset, PuzzleTierConfig config)
        {
            var room = Prefabs.Node(name, level);
            room.transform.localPosition = offset;
            var size = map.Length;
            var cameraPoint = Prefabs.Node("Camera Point", room.transform).Add<CameraPoint>();
            // The camera point is the room centre, (5, 5) for a 10-row map.
            cameraPoint.transform.localPosition = Prefabs.At(size / 2f, size / 2f);
            room.Add<RoomManager>(("Grid", room.Add<UnityEngine.Grid>()), ("_width", size), ("_height", size), ("_cameraPoint", cameraPoint));

            // The same two light sprites are shared by the puzzle door and the exit door.
            var (lightOn, lightOff) = (Host.Asset<Sprite>("Light On"), Host.Asset<Sprite>("Light Off"));
            PuzzleDoor puzzleDoor = null;
            DoorPuzzle doorPuzzle = null;
            for (var row = 0; row < size; row++)
            {
                for (var column = 0; column < size; column++)
                {
                    var symbol = map[row][column];
                    // Every character not listed, including '.', 'D' and the digits, maps to
                    // Puzzle; '.' is then skipped below.
                    var type = symbol switch
                    {
                        '#' => RoomObjectType.Wall, 'S' => RoomObjectType.Spawner, 'd' => RoomObjectType.PuzzleDoor,
                        'R' => RoomObjectType.RoomDoor, 'E' => RoomObjectType.ExitDoor, _ => RoomObjectType.Puzzle,
                    };
                    if (symbol == '.')
                    {
                        continue;
                    }

                    // The name carries the column and the flipped row, e.g. 'R' at row 5, column 9
                    // of a 10-row map is "RoomDoor 9,4".
                    var cell = Prefabs.Node($"{type} {column},{size - 1 - row}", room.transform);
                    cell.transform.localPosition = Layout.ConvertToWorld(new Vector2Int(column, size - 1 - row));
                    cell.Add<RoomObject>(("_type", type));
                    var renderer = cell.Add<SpriteRenderer>(("sprite", Host.Asset<Sprite>(type.ToString())));
                    switch (symbol)
                    {
                        case 'D':
                            doorPuzzle = Puzzle<DoorPuzzle>(cell, PuzzleTier.Tier1, config);
                            break;
                        // Digits map to zero-based tiers: '1' is index 0 and '9' is index 8,
                        // matching the config indices above.
                        case >= '1' and <= '9':
                            Puzzle<TimerPuzzle>(cell, (PuzzleTier)(symbol - '1'), config);
                            break;
                        case 'd':
                            puzzleDoor = cell.Add<PuzzleDoor>(("_lightOn", lightOn), ("_lightOff", lightOff), ("_spriteRenderer", renderer));
                            break;
                        case 'R':
                            // Doors get trigger colliders.
                            cell.Add<BoxCollider2D>(("isTrigger", true));
                            cell.Add<RoomDoor>();
                            break;
                        case 'E':
                            cell.Add<BoxCollider2D>(("isTrigger", true));
                            cell.Add<ExitDoor>(("_lightOn", lightOn), ("_lightOff", lightOff), ("_spriteRenderer", renderer));
                            break;
                    }
                }
            }

            // If a map has several 'D' or 'd', the last one read is linked.
            if (doorPuzzle != null)
            {
                Host.Set(doorPuzzle, "_puzzleDoor", puzzleDoor);
            }
        }

        /// <summary>
        /// T is limited to TimerPuzzle, so door puzzles share this setup: a UI canvas under the
        /// cell with a 10-step progress bar 0.6 units above it.
        /// </summary>
        private static T Puzzle<T>(GameObject cell, PuzzleTier tier, PuzzleTierConfig config) where T : TimerPuzzle
        {
            var canvas = Prefabs.Node("Puzzle Canvas", cell.transform, true);
            return cell.Add<T>(("_tier", tier), ("_config", config), ("_canvas", canvas),
                ("_progressBar", Prefabs.Bar(canvas.transform, "Progress", 10, Prefabs.At(0f, 0.6f))));
        }
    }
}
