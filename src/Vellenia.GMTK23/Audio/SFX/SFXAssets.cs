/*
 * Lazily provides one shared SFXAssets instance: the first read of i clones the SFXAssets prefab
 * from a Resources folder, and later reads reuse that clone until it is destroyed.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Audio.SFX
{
    public class SFXAssets : MonoBehaviour
    {
        private static SFXAssets _i;

        public static SFXAssets i
        {
            get
            {
                if (_i == null)
                {
                    _i = Instantiate(Resources.Load<SFXAssets>("SFXAssets"));
                }

                return _i;
            }
        }

        public AudioManager am;
        public SFXClip[] SFXClips;

        [System.Serializable]
        public class SFXClip 
        {
            public AudioManager sound;
            public AudioClip clip;
        }
    }
}
