// Stand-in for the host program's string table: the English text of every string the plug-in uses.
namespace Evvinor.Locale.Resources
{
    public static class Res
    {
        public static string MNU_CreateDate { get { return "Date created"; } }
        public static string MNU_EditDate { get { return "Date modified"; } }
        public static string MNU_FileFormat { get { return "File format"; } }
        public static string MNU_FileName { get { return "File name"; } }
        public static string MNU_Image { get { return "Image"; } }
        public static string MNU_LastPlayDate { get { return "Last played"; } }
        public static string MNU_NotAvailable { get { return "Not available"; } }
        public static string MNU_Notice { get { return "Notice"; } }
        public static string MNU_PlayingTime { get { return "Play time"; } }
        public static string MNU_PodcastFileSize { get { return "Size"; } }
        public static string MNU_Rating { get { return "Rating"; } }
        public static string MNU_Resolution { get { return "Resolution"; } }
        public static string MNU_ShootingDate { get { return "Date taken"; } }
        public static string MNU_Title { get { return "Title"; } }
        public static string MNU_TotalCount { get { return "{0} files"; } }
        public static string MNU_Video { get { return "Video"; } }
        public static string MNU_VideoInfo { get { return "Video properties"; } }
        public static string MSG_ContentsInfo { get { return "1 video"; } }
        public static string MSG_ContentsInfo_Multi { get { return "{0} videos"; } }
        public static string MSG_NotSupportedFilePormat2 { get { return "{0} cannot be played. The file is empty or its format is not supported by {1}."; } }
        public static string MSG_PlayOnlyDevice { get { return "This video can be played only on the device."; } }
        public static string MSG_Tag { get { return "Tag"; } }
        public static string MSG_VideoPlayPrepare { get { return "Preparing to play the video..."; } }
    }
}
