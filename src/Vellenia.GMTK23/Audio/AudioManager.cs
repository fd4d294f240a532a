/*
 * Plays game audio through Unity AudioSources: one-shot effects on the FX player, looping effects
 * on per-character sources looked up by name, and level music on a separate player. Each effect
 * request maps an FXSounds value to a clip through the serialized _fxSounds table and stores the
 * result in FXAsset. Awake fills the name-to-source table and fetches the Mediator, which OnEnable
 * then uses to subscribe to LevelCleared. Game state changes pause or resume the registered
 * sources.
 */
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using Vellenia.PauseSystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace Vellenia.GMTK23.Audio
{
    public class AudioManager : PauseBehavior
    {
        [SerializeField] private AudioMixer _musicMixer;
        [SerializeField] private AudioMixer _fxMixer;
        [SerializeField] private AudioSource _musicPlayer;
        [SerializeField] private AudioSource _fxPlayer;
        [SerializeField] private AudioSource _npc1;
        [SerializeField] private AudioSource _npc2;
        [SerializeField] private AudioSource _npc3;
        [SerializeField] private AudioSource _npc4;
        /// <summary>
        /// Lookup table from FXSounds to clip; when an enum value appears more than once the first
        /// entry wins, and a value with no entry yields a null clip.
        /// </summary>
        [SerializeField] private FXSound[] _fxSounds;
        [SerializeField] private AudioClip _levelMusic;
        [SerializeField] private AudioClip _announcerFXClip;
        [SerializeField] private AudioClip _gameFXClip;
        [SerializeField] private AudioClip _npcFXClip;
        [SerializeField] private AudioClip _playerFXClip;
        [SerializeField] private AudioClip _uiFXClip;

        private Mediator _mediator;
        /// <summary>
        /// Keys are the fixed names added in Awake; any other key passed to the methods below makes
        /// the indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, AudioSource> _audioSources = new Dictionary<string, AudioSource>();

        /// <summary>
        /// Holds the clip found by the most recent lookup in any effect method, so it changes even
        /// on a query such as IsSoundPlayingForNpc.
        /// </summary>
        public AudioClip FXAsset { get; private set; }
        public AudioClip MusicAsset { get; private set;}

        public bool IsSoundPlayingForNpc(FXSounds sound, string npc)
        {
            // True only while the named source is playing and has the clip mapped to sound
            // assigned; a source playing a different clip gives false.
            FXAsset = _fxSounds.Where(x => x.Sound == sound).Select(x => x.Clip).FirstOrDefault();
            return _audioSources[npc].clip == FXAsset && _audioSources[npc].isPlaying;
        }

        protected override void Awake()
        {
            base.Awake();
            _audioSources.Add("James", _npc1);
            _audioSources.Add("Joseph", _npc2);
            _audioSources.Add("Jennifer", _npc3);
            _audioSources.Add("Jasmine", _npc4);
            _audioSources.Add("Player", _fxPlayer);
            // Fetched here because Unity runs Awake before OnEnable, which needs the Mediator to
            // subscribe.
            _mediator = GameContext.GetService<Mediator>();
        }

        private void OnEnable()
        {
            _mediator.Subscribe<LevelCleared>(OnLevelCleared);
        }

        private void OnLevelCleared(LevelCleared obj)
        {
            // LevelCleared is sent by RoomManager once its last puzzle is solved.
            PlayFX(FXSounds.LevelDoorUnlocked);
        }

        private void OnDisable()
        {
            _mediator.Unsubscribe<LevelCleared>(OnLevelCleared);
        }

        public void PlayMusic() 
        {
            _musicPlayer.clip = this._levelMusic;
            _musicPlayer.Play();
        }

        public void PlayFX(FXSounds sound)
        {
            FXAsset = _fxSounds.Where(x => x.Sound == sound).Select(x => x.Clip).FirstOrDefault();
            // PlayOneShot layers the clip over whatever _fxPlayer is already playing instead of
            // replacing its assigned clip.
            _fxPlayer.PlayOneShot(FXAsset);
        }

        public void PlayRepeatingFX(FXSounds sound, string sourceIdentifier)
        {
            FXAsset = _fxSounds.Where(x => x.Sound == sound).Select(x => x.Clip).FirstOrDefault();
            
            // A repeat call while the same sound is already playing returns here, so it can be
            // called every frame without restarting the clip.
            if(_audioSources[sourceIdentifier].clip == FXAsset && _audioSources[sourceIdentifier].isPlaying)
            {
                return;
            }

            // Stopping first lets a source switch from one looping clip to another.
            _audioSources[sourceIdentifier].Stop();
            _audioSources[sourceIdentifier].clip = FXAsset;
            _audioSources[sourceIdentifier].loop = true;
            _audioSources[sourceIdentifier].Play();
        }

        public void StopRepeatingFX(FXSounds sound, string sourceIdentifier)
        {
            FXAsset = _fxSounds.Where(x => x.Sound == sound).Select(x => x.Clip).FirstOrDefault();
            // The clip is reassigned and looping turned off before stopping, leaving the source
            // holding this sound's clip as a non-looping clip.
            _audioSources[sourceIdentifier].clip = FXAsset;
            _audioSources[sourceIdentifier].loop = false;
            _audioSources[sourceIdentifier].Stop();
        }

        public void StopAllSources()
        {
            foreach (var source in _audioSources.Values)
            {
                source.Stop();
            }
            
        }

        [System.Serializable]
        private struct FXSound
        {
            public FXSounds Sound;
            public AudioClip Clip;
        }

        public enum FXSounds
        {
            LevelBegins,
            Back,
            Click,
            GameStart,
            LevelDoorUnlocked,
            BarricadeDamage,
            BarricadeDestroyed,
            FrozenStun,
            PuzzleSolved,
            PuzzleSolving,
            Trapped,
            Walking1,
            Walking2,
            Walking3,
            Walking4,
            BarricadePlaced,
            EnergyReceived,
            ItemPlaced,
        }

        protected override void StateChanged(GameState newState)
        {
            base.StateChanged(newState);
            // Any state other than Running pauses the registered sources; Pause keeps each
            // playback position so UnPause continues from it. _musicPlayer is not in the table.
            if (newState == GameState.Running)
            {
                foreach (var source in _audioSources.Values)
                {
                    source.UnPause();
                }
            }
            else
            {
                foreach (var source in _audioSources.Values)
                {
                    source.Pause();
                }
            }
        }
    }
}
