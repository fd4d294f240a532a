/*
 * Spawns one NPC per prefab at the room's spawner. Each frame it gives idle, active, non-escaping
 * NPCs a target, with higher-Logic NPCs choosing first. The target is the highest-tier, then
 * nearest, remaining puzzle, which is removed from the room's list; when no puzzles remain, it is
 * the room door. ObstaclePlaced messages make walking NPCs recompute their paths against the cost
 * map. An escaping NPC is removed and destroyed, and when none remain a LevelFinished with Won
 * false is sent. RoomManager must be set before SpawnPlayers, and ActivateNpcs is needed before
 * any NPC moves.
 */
using System.Collections.Generic;
using System.Linq;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.Puzzles;
using Vellenia.GMTK23.Room;
using Vellenia.PauseSystem;
using UnityEngine;
using DI = Vellenia.GameCore.DI;

namespace Vellenia.GMTK23.NPCs
{
    public class NpcManager : PauseBehavior
    {
        private const string Refs = "References";
        private const string Configuration = "Configuration rules";
        
        [SerializeField]
        private GameObject[] _npcPrefabs;
        
        private RoomManager _roomManager;
        
        public List<INpcCharacter> Characters { get; } = new List<INpcCharacter>();
        private Mediator _mediator;
        private bool _playersSpawned;

        /// <summary>
        /// Each access builds a fresh list, so the Update loop iterates a snapshot.
        /// </summary>
        private List<INpcCharacter> CharactersWithoutTarget =>
            Characters.FindAll(x => !x.HasTarget && x.IsActive && !x.IsEscaping);

        private List<INpcCharacter> CharactersSolvingPuzzle => Characters.FindAll(x => x.IsSolvingPuzzle);

        private List<INpcCharacter> CharactersWalking => Characters.FindAll(x => x.IsWalking);

        public RoomManager RoomManager
        {
            set => _roomManager = value;
        }
        
        protected override void Awake()
        {
            base.Awake();
            _mediator = DI.GameContext.GetService<Mediator>();
        }
        
        public void SpawnPlayers()
        {
            // A second call does nothing once characters exist.
            if (Characters.Count > 0) return;
            
            RoomObject spawner = _roomManager.Spawner;
            
            for (int i = 0; i < _npcPrefabs.Length; i++)
            {
                GameObject prefab = _npcPrefabs[i];
                GameObject spawnedPlayer = Instantiate(prefab);
                // Instantiate appends "(Clone)". Renaming keeps the stats label and the per-NPC
                // sound keys equal to the prefab name.
                spawnedPlayer.name = prefab.name;

                INpcCharacter npcCharacter = spawnedPlayer.GetComponent<INpcCharacter>();
                npcCharacter.RoomManager = _roomManager;
                npcCharacter.Position = Layout.ConvertToWorld(spawner.GridPosition);

                npcCharacter.Escaped += CharacterOnEscaped;
                Characters.Add(npcCharacter);
            }

            _playersSpawned = true;
        }
        
        private void OnEnable()
        {
            _mediator.Subscribe<ObstaclePlaced>(OnObstaclePlaced);
        }

        private void OnDisable()
        {
            _mediator.Unsubscribe<ObstaclePlaced>(OnObstaclePlaced);
        }

        private void OnObstaclePlaced(ObstaclePlaced obj)
        {
            UpdateNpcsPaths();
        }

        private void Update()
        {
            // Nothing is assigned until SpawnPlayers has run.
            if (!_playersSpawned) return;

            // Example: an NPC with Logic 5 picks before one with Logic 3 and so gets first choice
            // of puzzles.
            foreach (var npcCharacter in CharactersWithoutTarget.OrderByDescending(x => x.Attributes.Logic))
            {
                var position = npcCharacter.Position - _roomManager.transform.position;
                Vector2Int characterGridPosition = Layout.ConvertToGrid(position);
            
                if (_roomManager.PuzzlesToDo.Count > 0)
                {
                    // Builds a path to every remaining puzzle, then sorts by tier descending and
                    // path length ascending. A tier-2 puzzle 10 steps away beats a tier-1 puzzle 3
                    // steps away, and between two tier-2 puzzles, 4 steps beats 6.
                    var (puzzle, path) = (from candidate in _roomManager.PuzzlesToDo
                        let puzzleInstance = candidate.GetComponent<IPuzzle>()
                        let candidatePath = AStar.AStarPathfinding.GeneratePathSync(
                            characterGridPosition.x, characterGridPosition.y,
                            candidate.GridPosition.x, candidate.GridPosition.y, 
                            _roomManager.CostMap)
                        let distance = candidatePath.Length
                        orderby puzzleInstance.Tier descending, distance
                        select (candidate, candidatePath)).FirstOrDefault();

                    // Removing the puzzle now stops a later NPC in this same loop from choosing
                    // it.
                    _roomManager.PuzzlesToDo.Remove(puzzle);
                    npcCharacter.Target = puzzle;
                    npcCharacter.Path = path;
                    continue;
                }
                
                var roomDoor = npcCharacter.Target = _roomManager.Door;
                npcCharacter.Path = AStar.AStarPathfinding.GeneratePathSync(
                    characterGridPosition.x, characterGridPosition.y, 
                    roomDoor.GridPosition.x, roomDoor.GridPosition.y, 
                    _roomManager.CostMap);
                
                // An escaping NPC is left out of target assignment even after its target is
                // cleared.
                npcCharacter.IsEscaping = roomDoor.Type == RoomObjectType.ExitDoor;
            }
            return;
        }

        private void UpdateNpcsPaths()
        {
            // Only NPCs with cells still queued are rerouted. Each finishes its current step
            // first, because the Path setter replaces only the queue.
            foreach (var npcCharacter in CharactersWalking)
            {
                Vector2Int charPositionInt = Layout.ConvertToGrid(npcCharacter.Position - _roomManager.transform.position);
                npcCharacter.Path = AStar.AStarPathfinding.GeneratePathSync(
                    charPositionInt.x, charPositionInt.y,
                    npcCharacter.Target.GridPosition.x, npcCharacter.Target.GridPosition.y, 
                    _roomManager.CostMap);
            }
        }

        private void CharacterOnEscaped(object sender, System.EventArgs e)
        {
            if(sender is not INpcCharacter character) return;

            Characters.Remove(character);
            character.Remove();

            // When the last NPC has left, a lost LevelFinished is sent, which LevelManager answers
            // by reloading the same level.
            if(Characters.Count == 0) _mediator.Notify(new LevelFinished{Won = false});
        }

        public void ActivateNpcs()
        {
            // Setting IsActive lets each NPC's Update run and makes it eligible for targets.
            foreach (var npcCharacter in Characters)
            {
                npcCharacter.IsActive = true;
            }
        }
    }
}
