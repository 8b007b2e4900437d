// Stand-in for the host program's file format, DRM and CRM managers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Evvinor.Interface;
using Evvinor.Interface.Multimedia;
using Evvinor.Interface.Multimedia.DRM;

namespace Evvinor.Host
{
    /// <summary>
    /// Tells a file's media type by its extension.
    /// </summary>
    public class FileFormatManager : IFileFormatManager
    {
        private static readonly HashSet<string> VideoExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".mp4", ".m4v", ".3gp", ".3g2", ".avi", ".wmv", ".asf", ".mkv", ".mov", ".flv", ".swf", ".webm", ".mpg", ".mpeg", ".ts", ".k3g", ".skm"
        };

        private static readonly HashSet<string> AudioExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".mp3", ".m4a", ".wav", ".wma", ".aac", ".ogg", ".flac", ".amr", ".qcp"
        };

        public EMediaType RetrieveFileMediaType(string path)
        {
            string extension = Path.GetExtension(path ?? string.Empty);
            if (VideoExtensions.Contains(extension))
                return EMediaType.VIDEO;
            if (AudioExtensions.Contains(extension))
                return EMediaType.AUDIO;
            return EMediaType.UNKNOWN;
        }

        public string GetMediaTypeString(EMediaType mediaType)
        {
            if ((mediaType & EMediaType.VIDEO) == EMediaType.VIDEO)
                return "Video";
            if ((mediaType & EMediaType.AUDIO) == EMediaType.AUDIO)
                return "Audio";
            return "Unknown";
        }
    }

    /// <summary>
    /// Finds the marks of common-encryption DRM (protected sample entries, a 'pssh' box) in the
    /// head of an MP4-family file.
    /// </summary>
    public class DRMManager : IDRMService, IDRMManager
    {
        private const int ScanLength = 4 * 1024 * 1024;
        private static readonly string[] ProtectionBoxes = { "encv", "enca", "pssh", "sinf" };

        public IDRMManager GetDRMManager()
        {
            return this;
        }

        public eDRMType GetDRMType(string path)
        {
            try
            {
                byte[] head;
                using (FileStream stream = File.OpenRead(path))
                {
                    head = new byte[Math.Min(stream.Length, ScanLength)];
                    int read = 0;
                    while (read < head.Length)
                    {
                        int count = stream.Read(head, read, head.Length - read);
                        if (count == 0)
                            break;
                        read += count;
                    }
                }
                string text = Encoding.ASCII.GetString(head);
                foreach (string box in ProtectionBoxes)
                {
                    if (text.Contains(box))
                        return eDRMType.DRM_TYPE_PROTECTED;
                }
                return eDRMType.DRM_TYPE_NONE;
            }
            catch (IOException)
            {
                return eDRMType.GENERAL_DRM_ERROR_UNKNOWN;
            }
            catch (UnauthorizedAccessException)
            {
                return eDRMType.GENERAL_DRM_ERROR_UNKNOWN;
            }
        }
    }

    /// <summary>
    /// Records the usage actions the pages report in the trace.
    /// </summary>
    public class CRMManager : ICRMManager
    {
        public void AddAction(CRM_Category category, Enum action, bool value)
        {
            Trace.WriteLine(string.Format("CRM {0:s} {1} {2} {3}", DateTime.Now, category, action, value));
        }
    }
}
