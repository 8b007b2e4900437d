// Stand-in for the host program's device common library: the base view model's transfers, i.e. the
// "ready to play" copy popup, delete, save to PC and files dropped on the page.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using Evvinor.Interface.Device;
using Evvinor.Interface.Multimedia;
using Evvinor.UI.Dialogs;
using Evvinor.UI.Messages;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace Evvinor.Plugin.DeviceCommonLib
{
    public abstract partial class DeviceCommBaseVM
    {
        /// <summary>
        /// The shown "ready to play" popup while a file is copied for playing; null otherwise.
        /// </summary>
        protected object _taskProviderForMTP;

        /// <summary>
        /// Set by cancelling the popup; the copy's callback hands it back to stop the copy.
        /// </summary>
        protected volatile bool bAbortDownload;

        private string _downloadTitle;

        private string _titleAsAMediaType;
        public string TitleAsAMediaType
        {
            get { return _titleAsAMediaType; }
            set { _titleAsAMediaType = value; OnPropertyChanged("TitleAsAMediaType"); }
        }

        private int _progressbarforReadyToPlay;
        public int ProgressbarforReadyToPlay
        {
            get { return _progressbarforReadyToPlay; }
            set
            {
                _progressbarforReadyToPlay = value;
                OnPropertyChanged("ProgressbarforReadyToPlay");
                if (_downloadTitle != null)
                    StatusBarMessage = string.Format("{0} {1}%", _downloadTitle, value);
            }
        }

        /// <summary>
        /// Shows a transfer on the status bar; its progress follows ProgressbarforReadyToPlay.
        /// </summary>
        public void SetDownloadProvider(string title)
        {
            _downloadTitle = title;
            StatusBarMessage = title;
        }

        /// <summary>
        /// Ends the transfer shown on the status bar with a message, or with the contents info when
        /// the message is empty; a cancel asked for it is then done with.
        /// </summary>
        public void EndDownloadProvider(string message)
        {
            _downloadTitle = null;
            bAbortDownload = false;
            if (string.IsNullOrEmpty(message))
                SetContentsInfo();
            else
                StatusBarMessage = message;
        }

        private bool ShowTransferProgress(CallbackInfo info)
        {
            if (info.Status == CallStatus.UPLOAD_PROGRESSING)
                ProgressbarforReadyToPlay = (int)info.Current;
            return false;
        }

        /// <summary>
        /// Shows the popup modal, so that nothing else is started on the page while the file is
        /// copied; the copy runs inside it and closes it.
        /// </summary>
        public void PopupReadyToPlayInfo()
        {
            bAbortDownload = false;
            ProgressbarforReadyToPlay = 0;
            ReadyToPlayPopup popup = new ReadyToPlayPopup();
            popup.DataContext = this;
            _taskProviderForMTP = popup;
            EvvinorPopupFrame.Show(Application.Current.MainWindow, popup, TitleAsAMediaType, true);
        }

        public void EndPopupReadyToPlayInfo()
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke(new Action(EndPopupReadyToPlayInfo));
                return;
            }
            IPopupFrame popup = _taskProviderForMTP as IPopupFrame;
            _taskProviderForMTP = null;
            if (popup != null)
                popup.Close();
        }

        /// <summary>
        /// Closes the popup and asks the copy to stop; the task stays until the copy calls back
        /// CANCELED.
        /// </summary>
        public virtual void ReadToPlayInfoCancel_Exec()
        {
            bAbortDownload = true;
            IPopupFrame popup = _taskProviderForMTP as IPopupFrame;
            if (popup != null)
                popup.Close();
        }

        /// <summary>
        /// Tells that a file is no longer on the device and asks whether to list it again.
        /// </summary>
        public bool PopUpErrorMsgBox(string deviceName)
        {
            string message = string.Format("The file is no longer on {0}. Refresh the list?", deviceName);
            Window owner = Application.Current.MainWindow;
            MessageBoxResult answer = owner != null && owner.IsLoaded
                ? MessageBox.Show(owner, message, "Notice", MessageBoxButton.YesNo, MessageBoxImage.Warning)
                : MessageBox.Show(message, "Notice", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            return answer == MessageBoxResult.Yes;
        }

        public string GetFilePath(DataRowView item)
        {
            return item["FilePath"].ToString();
        }

        public abstract void PlayStop(bool bDelete);
        protected abstract void EventUnregister();
        public abstract string[] GetFilesFromDirectory(string directory);

        #region Delete and save to PC

        private class DeviceFile
        {
            public DeviceFile(DataRow row)
            {
                Path = row["FilePath"].ToString();
                Position = row["Position"].ToString();
                Size = (long)row["FileSize"];
            }

            public string Path { get; private set; }
            public string Position { get; private set; }
            public long Size { get; private set; }
        }

        private List<DataRow> SelectedRows()
        {
            return SelectedItems.OfType<DataRowView>().Select(item => item.Row).ToList();
        }

        /// <summary>
        /// Deletes the rows' files from the device and the rows from the table, first stopping the
        /// player when it holds one of them. Returns the paths that could not be deleted.
        /// </summary>
        private List<string> DeleteRows(List<DataRow> rows)
        {
            string source = Plugin.PluginHost.Player.Source;
            if (source != null && rows.Any(row => source == row["FilePath"].ToString() || source == TempFolderPath + row["FileName"]))
            {
                PlayStop(true);
                ReflashData();
            }

            List<string> failed = new List<string>();
            foreach (DataRow row in rows)
            {
                string path = row["FilePath"].ToString();
                if (Plugin.DeviceHelper.DeleteFile(path))
                {
                    DelDeviceMediaDBItem(row);
                    _itemsTable.Rows.Remove(row);
                }
                else
                {
                    failed.Add(path);
                }
            }
            SaveMediaDB();
            IsItemsAdded = _itemsTable.Rows.Count > 0;
            SetContentsInfo();
            return failed;
        }

        public void DeleteCommand_Execute(object sender)
        {
            List<DataRow> rows = SelectedRows();
            if (rows.Count == 0 || Plugin.DeviceHelper == null)
                return;
            List<string> failed = DeleteRows(rows);
            if (failed.Count > 0)
                EvvinorMessageBox.Show("These files could not be deleted:\n" + string.Join("\n", failed), "Delete");
        }

        /// <summary>
        /// Copies the files to a PC folder, each memory area in one transfer, and returns those not
        /// found there afterwards with their size.
        /// </summary>
        private List<DeviceFile> ExportFiles(List<DeviceFile> files, string folder, Func<CallbackInfo, bool> progress)
        {
            foreach (IGrouping<string, DeviceFile> area in files.GroupBy(file => file.Position))
            {
                Plugin.DeviceHelper.TransferToPC(GetConnectionInfo(area.Key), area.Select(file => file.Path).ToArray(),
                    (ulong)area.Sum(file => file.Size), folder, progress, false, true);
            }
            return files.Where(file =>
            {
                FileInfo saved = new FileInfo(Path.Combine(folder, Path.GetFileName(file.Path)));
                return !saved.Exists || saved.Length != file.Size;
            }).ToList();
        }

        public void ExportCommand_Execute(object sender)
        {
            List<DeviceFile> files = SelectedRows().Select(row => new DeviceFile(row)).ToList();
            if (files.Count == 0 || Plugin.DeviceHelper == null)
                return;

            string folder;
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Save the selected videos to";
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                folder = dialog.SelectedPath;
            }

            SetDownloadProvider("Saving to PC");
            List<DeviceFile> failed = ExportFiles(files, folder, ShowTransferProgress);
            EndDownloadProvider(failed.Count == 0
                ? string.Format("{0} videos saved to {1}", files.Count, folder)
                : string.Format("{0} of {1} videos could not be saved to {2}", failed.Count, files.Count, folder));
        }

        #endregion

        #region Drop

        /// <summary>
        /// The memory area that imports go to: the shown one, or the first there is when all are
        /// shown.
        /// </summary>
        private IDeviceConnectionInfo ImportTarget()
        {
            string position = PositionOf(_shownMemoryType);
            IDeviceConnectionInfo area = position == null ? null : GetConnectionInfo(position);
            return area ?? Positions.Select(GetConnectionInfo).FirstOrDefault(found => found != null);
        }

        public void DragOver(DropInfo dropInfo)
        {
            bool canCopy = ImportTarget() != null && DropInfoFiles.GetFiles(dropInfo).Any(IsContentsFile);
            dropInfo.Effects = canCopy ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Copies the dropped videos into the device and lists it again.
        /// </summary>
        public void Drop(DropInfo dropInfo)
        {
            string[] files = DropInfoFiles.GetFiles(dropInfo).Where(IsContentsFile).ToArray();
            IDeviceConnectionInfo area = ImportTarget();
            if (files.Length == 0 || area == null)
                return;

            SetDownloadProvider("Copying to " + CheckedDeviceName);
            Plugin.DeviceHelper.TransferToDevice(area, files, ShowTransferProgress);
            EndDownloadProvider(string.Empty);
            RefreshList();
        }

        #endregion
    }
}
