/*
 * Plays sound effects from a pool of 100 AudioSources, reached through a static Instance set in
 * Init, so the static Play methods need Init to have run first. Cooking-object sounds pass a gate,
 * go to the two FMOD sound models, and are then played from a legacy clip. That clip's pitch is
 * picked from the object's tile position, and it is scheduled on the next beat of the DSP clock.
 * Music is faded down by MusicFadeFactor while pentatonic sounds are enabled.
 */
using System;
using System.Linq;
using CookGame.Scripts.Cook;
using CookGame.Scripts.Misc;
using DG.Tweening;
using Events;
using FMODUnity;
using GameCore.Core;
using GameCore.Events;
using GameCore.Models;
using GameCore.UI;
using UnityEngine;
using UnityEngine.Serialization;
using EventInstance = FMOD.Studio.EventInstance;


namespace GameCore.Models.Audio
{
    public class Sounds : GameModel
    {
        private FbFmodSounds fbFmodSounds;
        private TkFmodSounds tkFmodSounds;
        
        /// <summary>
        /// Caches the FbFmodSounds model once found; while none is found, every call looks it up
        /// again, and the caller skips it via ?.
        /// </summary>
        private FbFmodSounds GetFbFmodSounds()
        {
            if (fbFmodSounds == null)
            {
                fbFmodSounds = GameMain.Find<FbFmodSounds>();
            }
            return fbFmodSounds;
        }

        private TkFmodSounds GetTkFmodSounds()
        {
            if (tkFmodSounds == null)
            {
                tkFmodSounds = GameMain.Find<TkFmodSounds>();
            }
            return tkFmodSounds;
        }

        
        protected override string GetViewMarkerTag()
        {
            return "SimpleAudioPlayer";
        }

        private AudioSource[] sfxAudioSources;
        private AudioSource musicAudioSource;

        private int sfxIndex = 0;

        public static void Play(CynerioSfx cynerioSfx, CookObject cookObject)
        {
            Instance.InstancePlay(cynerioSfx, cookObject);
        }
        
        public static void Play(RegularSfx regularSfx)
        {
            Instance.InstancePlay(regularSfx);
        }

        public void InstancePlay(RegularSfx regularSfx)
        {
            // An enum value with no clip in RegularSfx is ignored; these sounds play at normal
            // pitch, immediately rather than on the beat.
            if (Settings.SoundSettings.RegularSfx.Length > (int) regularSfx)
            {
                PlaySfx(Settings.SoundSettings.RegularSfx[(int) regularSfx], 1, false);
            }
        }

        private void InstancePlay(CynerioSfx cynerioSfx, CookObject cookObject)
        {
            // Pentatonic sounds are dropped unless playPentatonic is set, at most
            // ConcurrentPlayingCap sources are playing, and forceQuietPentatonic is off; other
            // sounds always pass. A dropped sound is not sent to FMOD either.
            if (cynerioSfx.IsPentatonic()
                && (!(playPentatonic && 
                      PlayingNow() <= Settings.SoundSettings.ConcurrentPlayingCap)
                    || forceQuietPentatonic))
            {
                return;
            }

            GetFbFmodSounds()?.Play(cynerioSfx);
            GetTkFmodSounds()?.Play(cynerioSfx);
            
            var position = cookObject?.TilePositionForward;

            var useNewPlaybackClips = false;
            var clip = useNewPlaybackClips
                ? NewCynerioAudioClip(cynerioSfx)
                : LegacyCynerioAudioClip(cynerioSfx);

            // PitchFor throws for sounds it does not list, so a positioned object only gets a
            // pitch here for a pentatonic sound. The 1000 keeps the sum positive while 3x - 7y +
            // 13 times the enum value stays above -1000, so % 6 gives 0 to 5; e.g. x 2, y 1 and
            // enum value 4 give 1051 % 6 = 1.
            var pitch = position == null ? 1 : PentatonicScale.PitchFor(cynerioSfx, (
                1000
                + position.x * 3
                - 7 * position.y
                + 13 * (int) cynerioSfx
                ) % 6);
            if (clip != null)
            {
                // With useNewPlaybackClips false, the legacy clip is played at the computed pitch.
                PlaySfx(clip, useNewPlaybackClips ? 1 : pitch, true);
            }
        }

        private AudioClip NewCynerioAudioClip(CynerioSfx cynerioSfx)
        {
            var bpm = Settings.Instance.PlaybackSpeed.BpmValues[Blackboard.SafePlaybackBpmIndex];

            var path = cynerioSfx.NewSfxFile(bpm);
            if (path == null)
            {
                return null;
            }
            return Resources.Load<AudioClip>(path);
        }

        /// <summary>
        /// A negative per-sound index falls back to OverrideIndex; if that is negative too, no clip
        /// is returned.
        /// </summary>
        private static AudioClip LegacyCynerioAudioClip(CynerioSfx cynerioSfx)
        {
            var clipIndex = cynerioSfx.ClipIndex();
            if (clipIndex < 0)
            {
                clipIndex = Settings.Instance.SoundSettings.OverrideIndex;
            }

            if (clipIndex < 0)
            {
                return null;
            }

            return Settings.Instance.SoundSettings.NewSfx[clipIndex];
        }
        
        private void PlaySfx(AudioClip audioClip, float pitch, bool syncToDsp = false)
        {
            // Sources are reused in turn, so the 101st sound takes source 0 and cuts off whatever
            // it was still playing.
            var audioSource = sfxAudioSources[sfxIndex ++ % 100];
            audioSource.clip = audioClip;
            audioSource.pitch = pitch;
            // Computed even when not syncing, so every play also moves the beat anchor kept in
            // Blackboard.
            var nextDspTime =  GetNextDspTime(Blackboard.BBCmdIndex, Blackboard.DspStartTime);
            if (syncToDsp)
            {
                audioSource.PlayScheduled(nextDspTime);
            }
            else
            {
                audioSource.Play();
            }
        }

        /// <summary>
        /// Returns the DSP time of the next whole beat and moves the anchor there. Example: with
        /// the anchor at index 4, bbCmdIndex 5.3 and 120 bpm, the next beat is 6, two beats away at
        /// 2 per second, so the result is anchor time + 1.0 s.
        /// </summary>
        private double GetNextDspTime(float bbCmdIndex, double dspStartTime)
        {
            var nextBeat = Mathf.CeilToInt(bbCmdIndex);
            var nextBbStartDelta = nextBeat - Blackboard.DspStartIndex;
            var bpm = Settings.Instance.PlaybackSpeed.BpmValues[Blackboard.SafePlaybackBpmIndex];
            var beatsPerSecond = bpm / 60.0;
            var nextDspTime = dspStartTime + nextBbStartDelta / beatsPerSecond;
            Blackboard.DspStartTime = nextDspTime;
            Blackboard.DspStartIndex = nextBeat;
            return nextDspTime;
        }

        public void SetMusicVolume(float volume)
        {
            maxMusicVolume = volume;
            // maxMusicVolume keeps the requested level so the music can return to it when ducking
            // ends.
            FadeMusic(playPentatonic ? volume * Settings.SoundSettings.MusicFadeFactor : volume);
        }

        // Set for temporarily disabling pentatonic SFX
        public bool forceQuietPentatonic;

        private void FadeMusic(float volume)
        {
            musicAudioSource.DOKill();
            musicAudioSource.DOFade(volume, Settings.SoundSettings.MusicFadeDuration);
        }

        public void SetSfxVolume(float volume)
        {
            sfxAudioSources.Each(x => x.volume = volume);
        }

        private float maxMusicVolume;
        private bool playPentatonic;
        
        protected override void Init()
        {
            base.Init();
            
            Instance = this;
            musicAudioSource = GameObject.Find("SimpleAudioPlayer").GetComponent<AudioSource>();
            // Object.Destroy only takes effect later in the frame, so DetachChildren clears the
            // hierarchy now and the new sources become the view's only children.
            foreach (Transform child in View.transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }

            View.transform.DetachChildren();
            sfxAudioSources = new AudioSource[100];
            for (var i = 0; i < 100; i++)
            {
                sfxAudioSources[i] = CreateAudioSource($"PentatonicTest{i}");
            }

            Subscribe<GameStateEvent>(OnGameStateChanged);
        }

        public static Sounds Instance { get; private set; }

        private void OnGameStateChanged(GameStateEvent evt)
        {
            // Entering PlaybackPlaying anchors beat timing at the current DSP time and command
            // index, which GetNextDspTime measures from.
            playPentatonic = evt.State == GameStateEnum.LayoutCode || evt.State == GameStateEnum.PlaybackPlaying;
            if (evt.State == GameStateEnum.PlaybackPlaying)
            {
                Blackboard.DspStartTime = AudioSettings.dspTime;
                Blackboard.DspStartIndex = Blackboard.BBCmdIndexInt;
            }
            FadeMusic(playPentatonic 
                          ? maxMusicVolume * Settings.SoundSettings.MusicFadeFactor
                          : maxMusicVolume);
        }

        private AudioSource CreateAudioSource(string name)
        {
            var sourceObject = new GameObject(name);
            sourceObject.transform.parent = View.transform;
            var audioSource = sourceObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            return audioSource;
        }

        private int PlayingNow()
        {
            // Counts every pooled source still playing, including regular and non-pentatonic
            // sounds.
            return sfxAudioSources.Count(x => x.isPlaying);
        }
    }
}
