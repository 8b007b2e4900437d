/*
 * Summarizes a multi-item selection for an info popup. The constructor walks the selected rows
 * once, totals their size and play time, and collects the distinct extensions. It then turns each
 * into display text through the two helper methods. The properties are filled only in the
 * constructor and raise no change notification. The confirm command closes the popup passed to it
 * as its parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Input;
using System.Data;
using System.IO;

using Evvinor.MVVM;
using Evvinor.Locale.Resources;
using Evvinor.UI.Dialogs;

namespace Evvinor.Plugin.DeviceVideo.Popup
{
    public class InfoBoxMultiVM : ViewModelBase
    {
        #region Property
        public string FileCount { get; set; }
        public string FileType { get; set; }
        public string FileSize { get; set; }
        public string PlayTime { get; set; }
        #endregion

        #region Constructor
        public InfoBoxMultiVM(Object obj, bool bMTP)
        {
            // obj must be an IList of DataRowView, because every item is cast to that type in the
            // loop.
            IList rowsList = obj as IList;
            long totalPlayTime = 0;
            long totalFileSize = 0;
            string sFileType = "";
            String fileType;
            foreach (DataRowView data in rowsList)
            {
                fileType = this.GetFileType(data);
                // Whole entries are compared, so "mp" is listed beside "mp4"; a file with no
                // extension adds none.
                if (fileType != "" && (", " + sFileType).IndexOf(", " + fileType + ", ") == -1)
                {
                    // For rows a.mp4, b.avi and c.mp4 the text grows to "mp4, avi, ", and the
                    // third row is skipped because mp4 is already listed.
                    sFileType += fileType + ", ";
                }
                // An empty FileSize cell counts as zero bytes; otherwise the cell text must parse
                // as a long.
                totalFileSize += long.Parse(data["FileSize"].ToString() == "" ? "0" : data["FileSize"].ToString());
                // A row with an empty OriPlayTime adds nothing. The value is read from the
                // underlying Row, not from the view.
                if (data.Row["OriPlayTime"].ToString() != "")
                    totalPlayTime += Convert.ToInt64(data.Row["OriPlayTime"]);
            }
            this.FileCount = string.Format(Res.MNU_TotalCount, rowsList.Count.ToString());
            // When bMTP is set, the summed play time is ignored and the localized not-available
            // text is shown.
            if (bMTP)
                this.PlayTime = Res.MNU_NotAvailable;
            else
                this.PlayTime = GetDurationString(totalPlayTime);
            this.FileSize = FileSizeParser(totalFileSize.ToString());
            // Drops the trailing ", ".
            this.FileType = sFileType.TrimEnd(',', ' ');
        }
        #endregion Constructor

        #region Method

        /// <summary>
        /// PlayLength를 String으로 반환
        /// </summary>
        /// <param name="playLength"></param>
        /// <returns></returns>
        private string GetDurationString(long playLength)
        {
            // Splits seconds into hours, minutes and seconds without zero padding: 3725 gives
            // "1:2:5". Zero gives an empty string.
            if (playLength == 0)
            {
                return string.Empty;
            }

            return ((int)playLength / 3600).ToString() + ":" + ((int)(playLength % 3600) / 60).ToString() + ":" + ((int)playLength % 60).ToString();
        }

        /// <summary>
        /// 파일 사이즈가 들어오면 GB, MB, KB, B 단위로 표현
        /// </summary>
        /// <param name="filesize">파일 사이즈</param>
        /// <returns></returns>
        private string FileSizeParser(string filesize)
        {
            // Uses MB above 1048576 bytes, KB above 1024 bytes, and bytes otherwise, with at most
            // two decimals: 1536 gives "1.5 KB" and 3145728 gives "3 MB".
            float fileSize = float.Parse(filesize);

            if ((fileSize / (1024 * 1024)) > 1)
            {
                return String.Format("{0:0.##} MB", (fileSize / (1024 * 1024)));
            }
            else if ((fileSize / 1024) > 1)
            {
                return String.Format("{0:0.##} KB", (fileSize / 1024));
            }
            else
            {
                return String.Format("{0:0.##} B", fileSize);
            }
        }

        private String GetFileType(DataRowView data)
        {
            // The extension comes from the FileName column; Path.GetExtension returns it with its
            // dot, such as ".mp4".
            String fileName = data.Row["FileName"].ToString();
            String type = Path.GetExtension(fileName);
            // Strips the leading dot; a name without an extension gives an empty string.
            return type.TrimStart('.');
        }

        #endregion Methods

        #region Command

        #region ConfirmCommand
        private RelayCommand _ConfirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                // The command is created on first access and then reused, and it can always
                // execute.
                if (_ConfirmCommand == null) _ConfirmCommand = new RelayCommand(new Action<object>(ConfirmCommand_Execute),
                                                                                new Predicate<object>(canexecute => { return true; }));

                return _ConfirmCommand;
            }
        }
        public void ConfirmCommand_Execute(object sender)
        {
            // The command parameter is expected to be the InfoBoxMulti view; any other parameter
            // closes nothing.
            InfoBoxMulti popup = sender as InfoBoxMulti;
            if (popup != null)
                popup.Close();
        }
        #endregion ConfirmCommand
        #endregion Command
    }
}
