// Stand-in for Unity's built-in components and assets (Unity engine): Camera, Animator, audio, sprites, 2D colliders,
// Grid and Gizmos. Nothing is rendered or played: each keeps the state that the game reads back.
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Starts at 5.4 here, while a new Unity camera's orthographic size is 5.
        /// </summary>
        public float orthographicSize = 5.4f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.Live.OfType<Camera>()
            .FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));

        private float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + new Vector3(
            (position.x - Screen.width / 2f) / PixelsPerUnit, (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
    }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name) => name.Aggregate(17, (hash, c) => unchecked(hash * 31 + c));

        /// <summary>
        /// Does nothing in this stub; Unity's Animator sets the trigger parameter.
        /// </summary>
        public void SetTrigger(int id)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        internal readonly List<AudioClip> OneShots = new();
        private bool _paused;

        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            _paused = false;
        }

        public void Stop()
        {
            isPlaying = false;
            _paused = false;
        }

        public void Pause()
        {
            _paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= _paused;
            _paused = false;
        }

        /// <summary>
        /// Only records the clip in OneShots; Unity plays it on this source.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) => OneShots.Add(oneShot);
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
    }

    public class Grid : Behaviour
    {
        public Vector3 cellSize = new(1f, 1f, 0f);
    }

    /// <summary>Editor drawing: draws nothing here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.PendingScene = sceneName;
    }
}
