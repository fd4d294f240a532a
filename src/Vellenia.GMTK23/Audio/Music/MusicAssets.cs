/*
 * Lazily provides one shared MusicAssets instance: the first read of i clones the MusicAssets
 * prefab loaded from a Resources folder, and later reads return that clone until it is destroyed.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Audio.Music
{
    public class MusicAssets : MonoBehaviour
    {
        private static MusicAssets _i;

        public static MusicAssets i
        {
            get
            {
                if (_i == null)
                {
                    _i = Instantiate(Resources.Load<MusicAssets>("MusicAssets"));
                }

                return _i;
            }
        }

        public AudioManager am;
        public SongClip[] SongClips;

        [System.Serializable]
        public class SongClip
        {
            public AudioManager sound;
            public AudioClip clip;
        }
    }
}
