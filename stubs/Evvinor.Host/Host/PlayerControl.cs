// Stand-in for the host program's shared player. It renders nothing: it keeps the source, the
// playlist and the play state, holds the playing file open as a real player does, lets a video
// "play" for its duration, and raises the player's events when a real player would.
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Evvinor.Interface.Multimedia;
using Evvinor.Interface.Multimedia.MediaPlay;
using Evvinor.Interface.Multimedia.Metadata;

namespace Evvinor.Host
{
    public class PlayerControl : IPlayerControl, IMediaPlayControl, IPlayListControl
    {
        private readonly IFileFormatManager _fileFormats;
        private readonly IMetadataManager _metadata;
        private FileStream _handle;
        private DispatcherTimer _endTimer;
        private string _displayMessageMain = string.Empty;

        public PlayerControl(IFileFormatManager fileFormats, IMetadataManager metadata)
        {
            _fileFormats = fileFormats;
            _metadata = metadata;
            VideoViewVisibility = Visibility.Visible;
        }

        private string _source;

        /// <summary>
        /// Another source ends the current media quietly, as loading new media in a real player
        /// does.
        /// </summary>
        public string Source
        {
            get { return _source; }
            set
            {
                if (value == _source)
                    return;
                StopTimer();
                IsPlaying = false;
                CloseHandle();
                _source = value;
                OnStateChanged();
            }
        }
        public PlaylistProviderBase PlayListProvider { get; set; }
        public bool IsPlaying { get; private set; }
        public object OwnerPlugin { get; set; }
        public EMediaType MediaType { get; private set; }
        public RepeatTypeEnum RepeatType { get; set; }
        public Visibility VideoViewVisibility { get; set; }

        public string DisplayMessageMain
        {
            get { return _displayMessageMain; }
            set { _displayMessageMain = value ?? string.Empty; OnStateChanged(); }
        }

        public event Action<IMediaPlayControl> Played;
        public event Action<IMediaPlayControl> Stopped;
        public event Action<IMediaPlayControl> Ended;
        public event Action PlayButtonClicked;
        public event Action<IPlayListControl, string> NextItemPlayed;
        public event Action<IPlayListControl, string> PrevItemPlayed;

        /// <summary>
        /// For the host's player bar: raised whenever what it shows may have changed.
        /// </summary>
        public event Action StateChanged;

        private void OnStateChanged()
        {
            if (StateChanged != null)
                StateChanged();
        }

        /// <summary>
        /// Opens a file as the player's media: its type becomes MediaType, UNKNOWN when the file
        /// is missing, empty or neither video nor audio.
        /// </summary>
        private bool Open(string path)
        {
            Source = path;
            StopTimer();
            IsPlaying = false;
            CloseHandle();
            MediaType = EMediaType.UNKNOWN;
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || new FileInfo(path).Length == 0)
                return false;
            // The player has no Flash decoder, so a .swf video does not open.
            EMediaType type = _fileFormats.RetrieveFileMediaType(path);
            if (type == EMediaType.UNKNOWN || Path.GetExtension(path).Equals(".swf", StringComparison.OrdinalIgnoreCase))
                return false;
            try
            {
                _handle = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (IOException)
            {
                return false;
            }
            MediaType = type;
            return true;
        }

        /// <summary>
        /// Starts the opened media and the timer that ends it after its duration.
        /// </summary>
        private void Start()
        {
            IsPlaying = true;
            VideoMetadata metadata;
            if (_metadata.GetVideoMetadata(Source, out metadata, false) && metadata.Duration > 0)
            {
                if (_endTimer == null)
                {
                    _endTimer = new DispatcherTimer();
                    _endTimer.Tick += EndTimer_Tick;
                }
                _endTimer.Interval = TimeSpan.FromSeconds(metadata.Duration);
                _endTimer.Start();
            }
            OnStateChanged();
        }

        private void StopTimer()
        {
            if (_endTimer != null)
                _endTimer.Stop();
        }

        private void EndTimer_Tick(object sender, EventArgs e)
        {
            StopTimer();
            IsPlaying = false;
            OnStateChanged();
            if (Ended != null)
                Ended(this);
            if (Stopped != null)
                Stopped(this);

            if (RepeatType == RepeatTypeEnum.REPEAT_ONE)
                Play();
            else if (RepeatType == RepeatTypeEnum.REPEAT_ALL && PlayListProvider != null && PlayListProvider.Count > 0)
                Next();
        }

        /// <summary>
        /// Plays the source, or the playlist's current item when there is no source.
        /// </summary>
        public void Play()
        {
            if (IsPlaying)
                return;
            string path = Source ?? (PlayListProvider != null ? PlayListProvider.Current : null);
            if (_handle == null || path != Source)
            {
                if (!Open(path))
                    return;
            }
            Start();
            if (Played != null)
                Played(this);
        }

        public void Play(object owner)
        {
            OwnerPlugin = owner;
            Play();
        }

        /// <summary>
        /// Plays the playlist's item at index; fails for a file that is missing or not a video.
        /// </summary>
        public bool PlayAt(int index, object owner)
        {
            if (PlayListProvider == null)
                return false;
            PlayListProvider.CurrentIndex = index;
            if (!Open(PlayListProvider.Current) || (MediaType & EMediaType.VIDEO) != EMediaType.VIDEO)
                return false;
            OwnerPlugin = owner;
            Start();
            if (Played != null)
                Played(this);
            return true;
        }

        public void Stop()
        {
            StopTimer();
            if (!IsPlaying)
                return;
            IsPlaying = false;
            OnStateChanged();
            if (Stopped != null)
                Stopped(this);
        }

        public void Close()
        {
            Stop();
        }

        /// <summary>
        /// Lets go of the open file; true when one was open.
        /// </summary>
        public bool CloseHandle()
        {
            if (_handle == null)
                return false;
            _handle.Dispose();
            _handle = null;
            return true;
        }

        public void ResetMediaPlayControl()
        {
            Stop();
            CloseHandle();
            MediaType = EMediaType.UNKNOWN;
            VideoViewVisibility = Visibility.Visible;
            DisplayMessageMain = string.Empty;
        }

        /// <summary>
        /// The player bar's play button: the page hears the click, then the player plays what it
        /// holds.
        /// </summary>
        public void PlayButton()
        {
            if (PlayButtonClicked != null)
                PlayButtonClicked();
            Play();
        }

        public void Next()
        {
            Move(1, NextItemPlayed);
        }

        public void Previous()
        {
            Move(-1, PrevItemPlayed);
        }

        /// <summary>
        /// Moves the playlist's current item, wrapping round, and opens it; MediaType is UNKNOWN
        /// when it cannot be opened.
        /// </summary>
        private void Move(int step, Action<IPlayListControl, string> itemPlayed)
        {
            int count = PlayListProvider == null ? 0 : PlayListProvider.Count;
            if (count == 0)
                return;
            PlayListProvider.CurrentIndex = ((PlayListProvider.CurrentIndex + step) % count + count) % count;
            if (Open(PlayListProvider.Current))
                Start();
            OnStateChanged();
            if (itemPlayed != null)
                itemPlayed(this, Source);
        }
    }
}
