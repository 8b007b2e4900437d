// Stand-in for the host program's metadata manager: size and play-length texts, and a video's
// metadata read with TagLibSharp (duration, size, codecs, embedded picture) and the file system
// (file size and dates).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Evvinor.Interface.Multimedia.Metadata;
using Evvinor.Plugin.DeviceCommonLib;

namespace Evvinor.Host
{
    public class MetadataManager : IMetadataManager
    {
        private readonly string _thumbnailFolder = Path.Combine(Path.GetTempPath(), "Evvinor", "Thumbnails");

        /// <summary>
        /// ISO base media files that TagLib has no file type for; they are read as MP4.
        /// </summary>
        private static readonly HashSet<string> IsoMediaExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".3gp", ".3g2", ".mov", ".k3g", ".skm"
        };

        public string GetFileSizeString(long size)
        {
            return Util.GetFileSize(size);
        }

        public string GetPlayLengthString(long seconds)
        {
            TimeSpan length = TimeSpan.FromSeconds(seconds);
            return length.TotalHours >= 1
                ? string.Format("{0}:{1:00}:{2:00}", (int)length.TotalHours, length.Minutes, length.Seconds)
                : string.Format("{0:00}:{1:00}", length.Minutes, length.Seconds);
        }

        /// <summary>
        /// False only when the file is missing; a file TagLib cannot read (an empty or damaged one)
        /// still gets its size and dates.
        /// </summary>
        public bool GetVideoMetadata(string path, out VideoMetadata metadata, bool withThumbnail)
        {
            metadata = null;
            FileInfo file = new FileInfo(path);
            if (!file.Exists)
                return false;

            metadata = new VideoMetadata
            {
                FileSize = file.Length,
                CreateDate = file.CreationTime,
                ModifyDate = file.LastWriteTime,
                DateTaken = DateTime.MinValue,
                Codec = string.Empty,
                AudioCodec = string.Empty
            };
            try
            {
                using (TagLib.File media = IsoMediaExtensions.Contains(Path.GetExtension(path))
                    ? TagLib.File.Create(path, "taglib/mp4", TagLib.ReadStyle.Average) : TagLib.File.Create(path))
                {
                    metadata.Duration = (long)media.Properties.Duration.TotalSeconds;
                    metadata.Width = media.Properties.VideoWidth;
                    metadata.Height = media.Properties.VideoHeight;
                    foreach (TagLib.ICodec codec in media.Properties.Codecs)
                    {
                        if (codec == null)
                            continue;
                        if ((codec.MediaTypes & TagLib.MediaTypes.Video) != 0 && metadata.Codec.Length == 0)
                            metadata.Codec = codec.Description;
                        if ((codec.MediaTypes & TagLib.MediaTypes.Audio) != 0 && metadata.AudioCodec.Length == 0)
                            metadata.AudioCodec = AudioCodecName(codec.Description);
                    }
                    if (media.Tag.DateTagged.HasValue)
                        metadata.DateTaken = media.Tag.DateTagged.Value;
                    if (withThumbnail && media.Tag.Pictures.Length > 0)
                        metadata.ThumbnailPath = SaveThumbnail(path, media.Tag.Pictures[0].Data.Data);
                }
            }
            catch (Exception e)
            {
                // TagLib throws more than its own exceptions for damaged or empty files.
                Trace.WriteLine(string.Format("No media metadata in {0}: {1}", path, e.Message));
            }
            return true;
        }

        /// <summary>
        /// QCELP sound in 3GPP files comes as the 'sqcp' sample entry (or 'Qclp' in QuickTime
        /// files); other codecs keep TagLib's description.
        /// </summary>
        private static string AudioCodecName(string description)
        {
            string text = description ?? string.Empty;
            if (text.IndexOf("sqcp", StringComparison.OrdinalIgnoreCase) >= 0 || text.IndexOf("qclp", StringComparison.OrdinalIgnoreCase) >= 0
                || text.IndexOf("qcelp", StringComparison.OrdinalIgnoreCase) >= 0)
                return "QCELP Audio";
            return text;
        }

        /// <summary>
        /// Writes the picture to the thumbnail folder under a name made from the video's path.
        /// </summary>
        private string SaveThumbnail(string videoPath, byte[] picture)
        {
            string name;
            using (MD5 md5 = MD5.Create())
                name = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(videoPath.ToLowerInvariant()))).Replace("-", string.Empty);
            Directory.CreateDirectory(_thumbnailFolder);
            string thumbnail = Path.Combine(_thumbnailFolder, name + ".img");
            File.WriteAllBytes(thumbnail, picture);
            return thumbnail;
        }
    }
}
