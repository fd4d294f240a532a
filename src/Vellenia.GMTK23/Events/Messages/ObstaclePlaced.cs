/*
 * Event message carrying a world position and the obstacle prefab placed there.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Events.Messages
{
    public class ObstaclePlaced: IEventMessage
    {
        public Vector3 Position { get; set; }
        public GameObject ObstaclePrefab { get; set;}
    }
}
