/*
 * Marks a scene object as a room element of a given RoomObjectType and stores its cell on the room
 * grid. GridPosition is a public field that starts at (0,0) and can be written directly or through
 * SetPosition; nothing here ties it to the transform. In the editor, OnDrawGizmos draws a marker
 * per type: a grey sphere for spawners, and translucent cubes in white for walls, blue for exit
 * doors, green for room doors, and magenta for puzzle doors, puzzles, traps and obstacles.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Room
{
    public class RoomObject : MonoBehaviour
    {
        [SerializeField]
        private RoomObjectType _type;
        
        public RoomObjectType Type => _type;
        public Vector2Int GridPosition = Vector2Int.zero;
        
        public void SetPosition(Vector2Int position)
        {
            GridPosition = position;
        }

        private void OnDrawGizmos()
        {
            // Any type not listed in the switch draws nothing.
            switch (_type)
            {
                case RoomObjectType.Spawner:
                    Gizmos.color = Color.gray;
                    // A radius of 0.5 gives a diameter of 1, the same extent as the unit cubes
                    // used for the other types.
                    Gizmos.DrawSphere(transform.position, .5f);
                    break;
                case RoomObjectType.Wall:
                    var wallColor = Color.white;
                    // An alpha of 0.25 makes wall cubes fainter than the other cubes, which use
                    // 0.5. The spawner sphere stays opaque.
                    wallColor.a = 0.25f;
                    Gizmos.color = wallColor;
                    Gizmos.DrawCube(transform.position, Vector3.one);
                    break;
                case RoomObjectType.ExitDoor:
                    var blueColor = Color.blue;
                    blueColor.a = 0.5f;
                    Gizmos.color = blueColor;
                    Gizmos.DrawCube(transform.position, Vector3.one);
                    break;
                case RoomObjectType.RoomDoor:
                    var greenColor = Color.green;
                    greenColor.a = 0.5f;
                    Gizmos.color = greenColor;
                    Gizmos.DrawCube(transform.position, Vector3.one);
                    break;
                case RoomObjectType.PuzzleDoor:
                case RoomObjectType.Puzzle:
                case RoomObjectType.Trap:
                case RoomObjectType.Obstacle:
                    var magentaColor = Color.magenta;
                    magentaColor.a = 0.5f;
                    Gizmos.color = magentaColor;
                    Gizmos.DrawCube(transform.position, Vector3.one);
                    break;
            }

            
        }
    }
}
