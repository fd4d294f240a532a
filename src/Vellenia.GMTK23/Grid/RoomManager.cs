/*
 * Keeps a room's grid of RoomObjects and answers placement and pathing queries on it. InitRoom
 * must run first: it sets the Layout cell size from the Unity Grid, sizes the _objects2d lookup
 * table, registers every child RoomObject at its cell and hooks each puzzle's PuzzleSolved event.
 * The spawn and destroy methods then keep that table in step with scene objects, and CostMap turns
 * it into a per-cell movement price. A solved puzzle is removed from the room and announced
 * through the Mediator, followed by LevelCleared once no puzzles remain.
 */
using System.Collections.Generic;
using System.Linq;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using Vellenia.GMTK23.Events.Puzzle;
using Vellenia.GMTK23.Helpers;
using Vellenia.GMTK23.Inventory.Items.Obstacles.Instances;
using Vellenia.GMTK23.Puzzles;
using Vellenia.GMTK23.Room;
using Vellenia.UI.MVP;
using UnityEngine;

namespace Vellenia.GMTK23.Grid
{
    public class RoomManager : MonoBehaviour
    {
        /// <summary>
        /// Prices written into CostMap: free and ordinary cells cost 1, walls get the negative
        /// NoEntryPrice.
        /// </summary>
        private const float DefaultPrice = 1f;
        private const float NoEntryPrice = -1f;

        public global::UnityEngine.Grid Grid;
        [SerializeField]
        private int _width;
        [SerializeField]
        private int _height;
        [SerializeField]
        private CameraPoint _cameraPoint;

        private Mediator _mediator;
        private MvpManager _mvpManager;

        /// <summary>
        /// Indexed [x, y], with null meaning an empty cell; it has size zero until InitRoom, so any
        /// lookup before then throws IndexOutOfRangeException.
        /// </summary>
        private RoomObject[,] _objects2d = new RoomObject[0, 0];
        private List<RoomObject> Objects { get; set; }
        /// <summary>
        /// Puzzles shrinks as puzzles are solved and drives the LevelCleared check; PuzzlesToDo is
        /// a separate list filled with the same puzzles in InitRoom.
        /// </summary>
        public List<RoomObject> Puzzles { get; set; }
        public List<RoomObject> PuzzlesToDo { get; private set; }
        private bool _roomInitialized;

        /// <summary>
        /// Each read scans Objects and returns the first match, or null when there is none.
        /// </summary>
        public RoomObject Spawner => Objects.Find(x => x.Type == RoomObjectType.Spawner);

        /// <summary>
        /// Either door type counts; the first one found in Objects is returned.
        /// </summary>
        public RoomObject Door => Objects.Find(x => x.Type == RoomObjectType.ExitDoor || x.Type == RoomObjectType.RoomDoor);

        public CameraPoint CameraPoint => _cameraPoint;
        public bool RoomEnabled { get; set; }

        /// <summary>
        /// Built fresh on each read and indexed [y, x]: with _width 3 and _height 2 the result is
        /// float[2, 3], and grid[1, 2] is taken from _objects2d[2, 1].
        /// </summary>
        public float[,] CostMap
        {
            get
            {
                float[,] grid = new float[_height, _width];

                for (int y = 0; y < _height; y++)
                {
                    for (int x = 0; x < _width; x++)
                    {
                        RoomObject roomObject = _objects2d[x, y];

                        // A trap's price comes from a new RandomHelper.HasChance(50) call on every
                        // read, giving 1 or 100, so two reads can disagree on the same trap cell.
                        grid[y, x] = roomObject is null
                            ? DefaultPrice
                            : roomObject.Type switch
                            {
                                RoomObjectType.Wall => NoEntryPrice,
                                RoomObjectType.Trap => RandomHelper.HasChance(50) ? 1 : 100,
                                _ => DefaultPrice
                            };
                    }
                }

                return grid;
            }
        }

        public bool IsEmpty(Vector2Int position)
        {
            // The position must lie inside the table; out-of-range coordinates throw instead of
            // returning false.
            return _objects2d[position.x, position.y] is null;
        }

        public bool CheckForBarricade(Vector2Int position, out BarricadeInstance instance)
        {
            instance = null;

            var roomObject = _objects2d[position.x, position.y];

            if (roomObject is null)
                return false;

            // Unity throws MissingReferenceException when the stored object was destroyed but its
            // cell was not cleared; that case counts as no barricade.
            try
            {
                instance = roomObject.GetComponent<BarricadeInstance>();
                return instance != null;
            }
            catch (MissingReferenceException)
            {
                return false;
            }
        }

        public bool CheckForPuzzleDoor(Vector2Int position, out PuzzleDoor instance)
        {
            instance = null;

            var roomObject = _objects2d[position.x, position.y];

            if (roomObject is null)
                return false;

            // Same destroyed-object handling as CheckForBarricade, here for a PuzzleDoor
            // component.
            try
            {
                instance = roomObject.GetComponent<PuzzleDoor>();
                return instance != null;
            }
            catch (MissingReferenceException)
            {
                return false;
            }
        }

        public void SpawnObject(GameObject prefab, Vector3 position)
        {
            // Parented to the room so its localPosition is relative to the room origin, which is
            // what Layout converts.
            var spawnedObject = Instantiate(prefab, position, Quaternion.identity, transform);
            var roomObject = spawnedObject.GetComponent<RoomObject>();

            // Converting to a grid cell and back snaps the object onto that cell's position.
            roomObject.GridPosition = Layout.ConvertToGrid(roomObject.transform.localPosition);

            roomObject.transform.localPosition = Layout.ConvertToWorld(roomObject.GridPosition);

            // Overwrites any object already recorded in that cell without destroying it.
            _objects2d[roomObject.GridPosition.x, roomObject.GridPosition.y] = roomObject;
        }

        /// <summary>
        /// Takes an existing object whose GridPosition is already set, records it, moves it onto
        /// that cell, reparents it to the room and activates it.
        /// </summary>
        public void SpawnObject(RoomObject roomObject)
        {
            var position = roomObject.GridPosition;

            _objects2d[position.x, position.y] = roomObject;

            roomObject.transform.position = Layout.ConvertToWorld(position);
            // SetParent keeps the world position just assigned.
            roomObject.transform.SetParent(transform);

            roomObject.gameObject.SetActive(true);
        }

        /// <summary>
        /// The cell and the Objects list are cleared at once, while Unity finishes destroying the
        /// GameObject after the current frame's update.
        /// </summary>
        public void DestroyObject(RoomObject roomObject)
        {
            var position = roomObject.GridPosition;

            _objects2d[position.x, position.y] = null;

            Objects.Remove(roomObject);

            Destroy(roomObject.gameObject);
        }

        public void DestroyObject(Vector2Int position)
        {
            // The cell must hold an object; an empty cell leaves roomObject null and the Destroy
            // line throws.
            var roomObject = _objects2d[position.x, position.y];

            _objects2d[position.x, position.y] = null;

            Destroy(roomObject.gameObject);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            // Outlines the room in the editor: a box of _width by _height cells whose lower-left
            // corner is the room's position.
            Gizmos.DrawWireCube(transform.position + new Vector3(_width * Grid.cellSize.x / 2,
                                    _height * Grid.cellSize.y / 2, 0),
                                new Vector3(_width * Grid.cellSize.x, _height * Grid.cellSize.y, 0));
        }

        public void InitRoom()
        {
            _mvpManager = GameContext.GetService<MvpManager>();
            _mediator = GameContext.GetService<Mediator>();
            // One extra column and row beyond the configured size, so indices 0.._width and
            // 0.._height are valid.
            _objects2d = new RoomObject[_width + 1, _height + 1];
            // Layout needs the cell size before any ConvertToGrid call below.
            Layout.CellSizeX = Grid.cellSize.x;
            Layout.CellSizeY = Grid.cellSize.y;

            // GetComponentsInChildren includes the room's own RoomObject if it has one and skips
            // inactive children.
            Objects = GetComponentsInChildren<RoomObject>().ToList();

            foreach (var roomObject in Objects)
            {
                var position = Layout.ConvertToGrid(roomObject.transform.localPosition);
                _objects2d[position.x, position.y] = roomObject;
                roomObject.SetPosition(position);

                var puzzle = roomObject.gameObject.GetComponent<IPuzzle>();

                if (puzzle is null)
                    continue;

                puzzle.PuzzleSolved += PuzzleOnPuzzleSolved;
            }

            Puzzles = Objects.FindAll(x => x.Type == RoomObjectType.Puzzle);
            PuzzlesToDo = Objects.FindAll(x => x.Type == RoomObjectType.Puzzle);

            _roomInitialized = true;
        }

        private void PuzzleOnPuzzleSolved(object sender, System.EventArgs e)
        {
            // Only events raised by an IPuzzle are handled; other senders are ignored.
            if (sender is not IPuzzle puzzle)
                return;

            // puzzle.Remove supplies the RoomObject; DestroyObject then empties its cell, removes
            // it from Objects and destroys it.
            RoomObject roomObject = puzzle.Remove();
            DestroyObject(roomObject);

            Puzzles.Remove(roomObject);

            _mediator.Notify(new PuzzleSolved());

            // LevelCleared follows the last PuzzleSolved: with two puzzles, the second solve sends
            // both messages, and AudioManager answers LevelCleared with the door-unlocked sound.
            if (Puzzles.Count == 0)
            {
                _mediator.Notify(new LevelCleared());
            }
        }
    }
}
