// Stand-in for the host program's multimedia interfaces: media types, the shared player, playlists,
// metadata and DRM.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Evvinor.Interface.Multimedia.MediaPlay;

namespace Evvinor.Interface.Multimedia
{
    [Flags]
    public enum EMediaType
    {
        UNKNOWN = 0,
        AUDIO = 1,
        VIDEO = 2
    }

    public interface IFileFormatManager
    {
        EMediaType RetrieveFileMediaType(string path);
        string GetMediaTypeString(EMediaType mediaType);
    }

    /// <summary>
    /// The host's one player, shared by every page.
    /// </summary>
    public interface IPlayerControl
    {
        string Source { get; set; }
        PlaylistProviderBase PlayListProvider { get; set; }
        bool IsPlaying { get; }
        object OwnerPlugin { get; set; }
        EMediaType MediaType { get; }
        RepeatTypeEnum RepeatType { get; set; }
        string DisplayMessageMain { get; set; }
        Visibility VideoViewVisibility { get; set; }

        event Action<IMediaPlayControl> Played;
        event Action<IMediaPlayControl> Stopped;
        event Action<IMediaPlayControl> Ended;
        event Action PlayButtonClicked;
        event Action<IPlayListControl, string> NextItemPlayed;
        event Action<IPlayListControl, string> PrevItemPlayed;

        void Play();
        void Play(object owner);
        bool PlayAt(int index, object owner);
        void Stop();
        void Close();
        bool CloseHandle();
        void ResetMediaPlayControl();
    }
}

namespace Evvinor.Interface.Multimedia.MediaPlay
{
    public enum RepeatTypeEnum
    {
        REPEAT_OFF,
        REPEAT_ONE,
        REPEAT_ALL
    }

    public interface IMediaPlayControl
    {
        string Source { get; }
    }

    public interface IPlayListControl
    {
        PlaylistProviderBase PlayListProvider { get; }
    }

    /// <summary>
    /// A page's list as the player sees it: the items of Source, the one at CurrentIndex being
    /// Current.
    /// </summary>
    public abstract class PlaylistProviderBase
    {
        public IEnumerable Source { get; set; }
        public int CurrentIndex { get; set; }

        public int Count
        {
            get { return Source == null ? 0 : Source.Cast<object>().Count(); }
        }

        public abstract string Current { get; }
        public abstract BitmapImage Image { get; }
    }
}

namespace Evvinor.Interface.Multimedia.Metadata
{
    public class VideoMetadata
    {
        public long FileSize { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Seconds.
        /// </summary>
        public long Duration { get; set; }
        public string Codec { get; set; }
        public string AudioCodec { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        /// <summary>
        /// DateTime.MinValue when the file tells no shooting date.
        /// </summary>
        public DateTime DateTaken { get; set; }
        /// <summary>
        /// An image file of the video's embedded picture, or null when it has none.
        /// </summary>
        public string ThumbnailPath { get; set; }
    }

    public interface IMetadataManager
    {
        string GetFileSizeString(long size);
        string GetPlayLengthString(long seconds);
        bool GetVideoMetadata(string path, out VideoMetadata metadata, bool withThumbnail);
    }

    /// <summary>
    /// Metadata a device hands back through a transfer callback.
    /// </summary>
    public interface IMetaDataInfo_
    {
        string VideoCodec { get; }
        string AudioCodec { get; }
        DateTime TimeCreation { get; }
        DateTime TimeLastWrite { get; }
    }
}

namespace Evvinor.Interface.Multimedia.DRM
{
    public enum eDRMType
    {
        DRM_TYPE_NONE,
        DRM_TYPE_PROTECTED,
        GENERAL_DRM_ERROR_UNKNOWN
    }

    public interface IDRMManager
    {
        eDRMType GetDRMType(string path);
    }

    public interface IDRMService
    {
        IDRMManager GetDRMManager();
    }
}
