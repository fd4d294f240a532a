/*
 * State and commands an NPC exposes: movement flags and speed, a target RoomObject, a write-only
 * path of (int, int) cells, world and grid positions, its RoomManager and an Escaped event. It
 * also offers calls to stun it, reset its speed or path, make it escape and remove it.
 */
using System;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.Room;
using UnityEngine;

namespace Vellenia.GMTK23.NPCs
{
    public interface INpcCharacter
    {
        event EventHandler Escaped;
        bool IsEscaping { get; set; }
        bool IsActive { get; set; }
        bool HasTarget { get; }
        bool IsWalking { get; }
        bool IsSolvingPuzzle { get; }
        bool IsSlowedDown { get; set; }
        bool IsGlued { get; set; }
        RoomObject Target { get; set; }
        (int, int)[] Path { set; }
        float CurrentMovementSpeed { get; set; }
        Vector3 Position { get; set; }
        Vector2Int GridPosition { get; set; }
        Transform Transform { get; }
        RoomManager RoomManager { get; set; }
        
        NpcAttributes Attributes { get; }

        void ResetMovementSpeed(bool applySfxAnim = true);
        void EscapeRoom();

        void Remove();

        void OnStun(float duration);

        void ResetPath();
    }
}
