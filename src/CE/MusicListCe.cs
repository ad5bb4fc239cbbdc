/*
 * Runs an in-game music list in which each child MusicListItem has a play toggle tied to its clip
 * and a button that copies the track file into the audio save folder. Turning a toggle on turns
 * every other toggle off, plays that clip on this object's AudioSource and pauses the sound
 * manager's music. Turning it off stops playback and resumes the music only if that toggle's clip
 * is the one loaded. Update notices when a clip has ended while playback should go on and moves to
 * the next item in the list, wrapping back to the first. Awake fills the toggle-to-clip dictionary
 * and the item list, and every handler reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MusicListCe : MonoBehaviour
    {
        private CSoundManager _soundManager;
        private AudioSource _audioSource;
        /// <summary>
        /// Maps each item's toggle to its clip. It is read forward to find a toggle's clip and
        /// searched by value to find the toggle for a clip, where the first matching entry wins.
        /// </summary>
        private readonly Dictionary<Toggle, AudioClip> _playTogglesToTrackDict = new Dictionary<Toggle, AudioClip>();
        /// <summary>
        /// Items come in the order GetComponentsInChildren returns them, and PlayNextTrack uses
        /// that order as the play sequence.
        /// </summary>
        private readonly List<MusicListItem> _musicListItems = new List<MusicListItem>();

        public Panel ErrorPanel;

        /// <summary>
        /// True from a toggle-started Play until that clip's toggle is turned off. It lets Update
        /// tell a clip that ran out by itself from one that was stopped on purpose.
        /// </summary>
        private bool _isAudioUnpaused;

        /// <summary>
        /// Copies the track from StreamingAssets into the save folder, named after its localized
        /// title with an .mp3 extension, so a title of "Forest" becomes AudioSavePath/Forest.mp3.
        /// An existing target is kept and a missing source copies nothing. Exceptions from Path or
        /// File.Copy reach the caller, and the button listener catches them.
        /// </summary>
        public void UploadTrack(MusicTrackItem track)
        {
            string name = GameController.Instance.GetTextReplaceController().GetTextByKey(track.TitleKey);

            string sourcePath = Path.Combine(Application.streamingAssetsPath, track.StreamingAssetsPath);
            string targetPath = Path.Combine(GameController.Instance.AudioSavePath, name);
            // ChangeExtension replaces whatever follows the last dot, so a title such as "Op. 1"
            // ends up as "Op.mp3".
            targetPath = Path.ChangeExtension(targetPath, "mp3");
            
            if (!File.Exists(targetPath) && File.Exists(sourcePath))
            {
                File.Copy(sourcePath, targetPath);
            }
        }

        public void GoToFolder()
        {
            // UseShellExecute lets the operating system shell open the directory path instead of
            // trying to run it as a program.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(GameController.Instance.AudioSavePath) { UseShellExecute = true });
        }

        private void Awake()
        {
            _soundManager = GameController.Instance.GetSoundManager();
            _audioSource = GetComponent<AudioSource>();
            _musicListItems.AddRange(GetComponentsInChildren<MusicListItem>());
            AttachListeners();
        }

        private void AttachListeners()
        {
            _musicListItems.ForEach(item =>
            {
                Toggle playToggle = item.GetComponentInChildren<Toggle>();
                // Uses the indexer, so a toggle met twice overwrites its earlier clip instead of
                // throwing.
                _playTogglesToTrackDict[playToggle] = item.TrackDataItem.MusicTrack;

                // Fires for changes made from code as well, so switching other toggles off in
                // OnPlayTogglePressed, OnDisable or PlayNextTrack also runs the pause handler.
                playToggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        OnPlayTogglePressed(playToggle);
                    }
                    else
                    {
                        OnPauseTogglePressed(playToggle);
                    }
                });

                item.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    try
                    {
                        UploadTrack(item.TrackDataItem);
                        // Runs whenever UploadTrack returns without throwing, including when
                        // nothing was copied because the target already existed or the source was
                        // missing.
                        item.MarkAsUploaded(true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        ErrorPanel.Open();
                    }
                });
            });
        }

        private void OnPlayTogglePressed(Toggle toggle)
        {
            // The keys are copied to a list before any isOn is set. Switching off the toggle of
            // the clip still loaded runs OnPauseTogglePressed, which stops it, resumes the music
            // and clears the flag, and the lines below then undo that.
            _playTogglesToTrackDict.Keys.ToList().FindAll(t => t != toggle && t.isOn).ForEach(t => t.isOn = false);

            _audioSource.clip = _playTogglesToTrackDict[toggle];
            _audioSource.Play();
            _isAudioUnpaused = true;

            // Pausing last overrides the UnPauseMusic call that turning off the previous toggle
            // may have made above.
            _soundManager.PauseMusic();
        }

        private void OnPauseTogglePressed(Toggle toggle)
        {
            AudioClip clip = _playTogglesToTrackDict[toggle];
            // Turning off a toggle whose clip is not loaded changes nothing, so only the active
            // track's toggle stops playback.
            if (_audioSource.clip == clip)
            {
                _audioSource.Stop();
                _soundManager.UnPauseMusic();
                _isAudioUnpaused = false;
            }
        }

        private void OnDisable()
        {
            // Switching each toggle off runs the pause handler for the playing one, which stops
            // the clip and resumes the background music while the list is hidden.
            foreach (Toggle toggle in _playTogglesToTrackDict.Keys)
            {
                toggle.isOn = false;
            }
        }

        private void OnDestroy()
        {
            // Resumes the music on destroy whether or not this list paused it.
            _soundManager.UnPauseMusic();
        }

        private void Update()
        {
            // Advances only when the source is idle, playback was meant to continue, and the
            // application has focus.
            if (!_audioSource.isPlaying && _isAudioUnpaused && Application.isFocused)
            {
                PlayNextTrack();
            }
        }

        /// <summary>
        /// Turns the current toggle off, which stops playback and resumes the music, then turns the
        /// next item's toggle on, which plays it and pauses the music again. With three items and
        /// the current clip at index 2, 2 + 1 = 3 reaches Count and wraps to 0. A clip not found in
        /// the list gives FindIndex -1, so the first item plays.
        /// </summary>
        private void PlayNextTrack()
        {
            AudioClip currentTrack = _audioSource.clip;

            KeyValuePair<Toggle,AudioClip> currentTrackItem = _playTogglesToTrackDict.FirstOrDefault(x => x.Value == currentTrack);

            currentTrackItem.Key.isOn = false;

            int index = _musicListItems.FindIndex(trackListItem => trackListItem.TrackDataItem.MusicTrack == currentTrack) + 1;
            if (index >= _musicListItems.Count) index = 0;

            AudioClip nextTrack = _musicListItems[index].TrackDataItem.MusicTrack;

            var nextTrackKeyValuePair = _playTogglesToTrackDict.FirstOrDefault(x => x.Value == nextTrack);
            nextTrackKeyValuePair.Key.isOn = true;
        }
    }
}
