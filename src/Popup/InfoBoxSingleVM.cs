/*
 * Builds the detail view of one selected video for an info popup. The constructor stores the
 * plugin, the selected rows and the connection mode, then calls InitVMData. InitVMData reads the
 * first row and fills the bindable properties, either from the row's own columns or from the
 * plugin host's metadata manager, depending on the mode. Size and duration go through the local
 * formatting helpers. MetaData_Callback can overwrite the codec and date fields from a callback
 * payload. Both commands close the popup passed as their parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Input;
using Evvinor.Interface.Multimedia;
using Evvinor.Interface.Multimedia.Metadata;
using Evvinor.MVVM;
using Evvinor.Plugin.DeviceCommonLib;
using Evvinor.UI.Dialogs;
using Evvinor.Interface.Device;

namespace Evvinor.Plugin.DeviceVideo.Popup
{
    public class InfoBoxSingleVM : ViewModelBase
    {
        /// <summary>
        /// Seconds per hour (3600). GetDurationString uses it to choose the format and to compute
        /// the hour part.
        /// </summary>
        private const int OneHour = 60 * 60;

        #region Property
        /// <summary>
        /// FileName and FilePath are plain auto-properties with no change notification; here they
        /// are set only while InitVMData runs inside the constructor.
        /// </summary>
        public string FileName { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Each property below stores its value and raises OnPropertyChanged with its own name, so
        /// bound controls refresh.
        /// </summary>
        private string _mediaType;
        public string MediaType
        {
            get { return _mediaType; }
            set
            {
                _mediaType = value;
                OnPropertyChanged("MediaType");
            }
        }
        private string _fileSize;
        public string FileSize
        {
            get { return _fileSize; }
            set
            {
                _fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }

        private string _videoSize;
        public string VideoSize
        {
            get { return _videoSize; }
            set
            {
                _videoSize = value;
                OnPropertyChanged("VideoSize");
            }
        }
        private string _playLength;
        public string PlayLength
        {
            get { return _playLength; }
            set
            {
                _playLength = value;
                OnPropertyChanged("PlayLength");
            }
        }

        private string _vCodec;
        public string VCodec
        {
            get { return _vCodec; }
            set
            {
                _vCodec = value;
                OnPropertyChanged("VCodec");
            }
        }
        private string _aCodec;
        public string ACodec
        {
            get { return _aCodec; }
            set
            {
                _aCodec = value;
                OnPropertyChanged("ACodec");
            }
        }
        private string _dateModified;
        public string DateModified
        {
            get { return _dateModified; }
            set
            {
                _dateModified = value;
                OnPropertyChanged("DateModified");
            }
        }
        private string _dateAdded;
        public string DateAdded
        {
            get { return _dateAdded; }
            set
            {
                _dateAdded = value;
                OnPropertyChanged("DateAdded");
            }
        }

        private string _shootingDate;
        public string ShootingDate
        {
            get { return _shootingDate; }
            set
            {
                _shootingDate = value;
                OnPropertyChanged("ShootingDate");
            }
        }
        #endregion Property

        #region Member Variable
        /// <summary>
        /// The host plugin, used to reach the file format manager and the metadata manager through
        /// PluginHost.
        /// </summary>
        private DeviceVideoPlugin _plugin;
        /// <summary>
        /// The selected rows; only the first item is read, and it must be a DataRowView.
        /// </summary>
        private IList _datas;
        /// <summary>
        /// Decides which source InitVMData reads the details from.
        /// </summary>
        private ConnectionMode _connMode;
        #endregion Member Variable

        #region Constructor
        public InfoBoxSingleVM(DeviceVideoPlugin plugin, IList datas, ConnectionMode connMode)
        {
            this._plugin = plugin;
            this._datas = datas;
            this._connMode = connMode;
            InitVMData();
        }

        private void InitVMData()
        {
            // Only the first selected row is shown, even when several are passed, so the list must
            // not be empty.
            DataRowView data = (this._datas[0] as DataRowView);
            // FilePath holds the folder: GetDirectoryName drops the file name from the full path
            // in the FilePath column.
            this.FilePath = Path.GetDirectoryName(data["FilePath"].ToString());
            this.FileName = data["FileName"].ToString();
            // The host's file format manager detects the media type from the full path and then
            // turns it into display text.
            Evvinor.Interface.Multimedia.EMediaType mediaType = this._plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(data["FilePath"].ToString());
            this.MediaType = this._plugin.PluginHost.FileFormatManager.GetMediaTypeString(mediaType);

            // For MassStorage and IPTV, every value is copied straight from the row's columns, and
            // VCodec and ACodec are left unset.
            if ((this._connMode == ConnectionMode.MassStorage) || (this._connMode == ConnectionMode.IPTV))
            {               
                // In these modes FileSize must parse as a long, and Util.GetFileSize formats it
                // instead of the local FileSizeParser.
                this.FileSize = Util.GetFileSize(long.Parse(data["FileSize"].ToString()));
                // The FileWidth text becomes the video size unchanged; an empty cell gives an
                // empty string.
                if (!string.IsNullOrEmpty(data["FileWidth"].ToString()))
                {
                    this.VideoSize = data["FileWidth"].ToString();
                }
                else
                {
                    this.VideoSize = string.Empty;
                }
                if (!string.IsNullOrEmpty(data["PlayLength"].ToString()))
                {
                    this.PlayLength = data["PlayLength"].ToString();
                }
                else
                {
                    this.PlayLength = string.Empty;
                }
                this.DateAdded = data["CreateDate"].ToString();
                this.DateModified = data["ModifyDate"].ToString();
                this.ShootingDate = data["ShootingDate"].ToString();
            }
            else if (this._connMode == ConnectionMode.PCLink)
            {
                // Doubled backslashes in the PCLink path are collapsed to single ones before the
                // folder is taken, which replaces the FilePath set above.
                this.FilePath = Path.GetDirectoryName(data["FilePath"].ToString().Replace(@"\\", @"\"));
                // In PCLink mode only the path, size and dates are filled; video size, length and
                // codecs stay unset.
                this.FileSize = FileSizeParser(data["FileSize"].ToString());
                this.DateModified = data["ModifyDate"].ToString();
                this.DateAdded = data["CreateDate"].ToString();
                this.ShootingDate = data["ShootingDate"].ToString();
            }
            else
            {
                // Any other mode asks the host's metadata manager for the file's metadata. If none
                // comes back, everything except the path, name and media type stays unset.
                VideoMetadata metaData = null;
                this._plugin.PluginHost.MetadataManager.GetVideoMetadata(data["FilePath"].ToString(), out metaData, false);
                if (metaData != null)
                {
                    this.FileSize = FileSizeParser(metaData.FileSize.ToString());
                    // Shown as width X height, for example "1920 X 1080".
                    this.VideoSize = metaData.Width.ToString() + " X " + metaData.Height.ToString();
                    this.PlayLength = GetDurationString(metaData.Duration);
                    this.VCodec = metaData.Codec;
                    this.ACodec = metaData.AudioCodec;
                    this.DateModified = (metaData.ModifyDate).ToString();
                    this.DateAdded = (metaData.CreateDate).ToString();
                    // DateTime.MinValue marks a missing date taken, and it is shown as an empty
                    // string.
                    if (metaData.DateTaken.Equals(DateTime.MinValue))
                    {
                        this.ShootingDate = "";
                    }
                    else
                    {
                        this.ShootingDate = (metaData.DateTaken).ToString();
                    }
                }
            }
        }
        #endregion Constructor

        #region Event & Delegate
        /// <summary>
        /// For the GetMetaData status with an IMetaDataInfo_ payload, this clears the video size
        /// and play length, copies both codecs and fills the dates, leaving MinValue dates empty.
        /// It returns false only when that payload is missing or of another type. Any other status
        /// returns true without changing anything.
        /// </summary>
        private bool MetaData_Callback(CallbackInfo info)
        {
            if (info.Status == CallStatus.GetMetaData)
            {
                IMetaDataInfo_ metaDataInfo = info.MetaDataInfo as IMetaDataInfo_;
                if (metaDataInfo == null)
                    return false;
                this.VideoSize = "";
                this.PlayLength = "";
                this.VCodec = metaDataInfo.VideoCodec;
                this.ACodec = metaDataInfo.AudioCodec;
                if (metaDataInfo.TimeCreation == DateTime.MinValue)
                {
                    this.DateAdded = string.Empty;
                }
                else
                {
                    this.DateAdded = (metaDataInfo.TimeCreation).ToString();
                }

                if (metaDataInfo.TimeLastWrite == DateTime.MinValue)
                {
                    this.DateModified = string.Empty;
                }
                else
                {
                    this.DateModified = (metaDataInfo.TimeLastWrite).ToString();
                }
            }
            return true;
        }
        #endregion Event & Delegate

        #region Method

        /// <summary>
        /// PlayLength를 String으로 반환
        /// </summary>
        /// <param name="playLength"></param>
        /// <returns></returns>
        private string GetDurationString(long playLength)
        {
            // Zero seconds gives an empty string.
            if (playLength == 0)
            {
                return string.Empty;
            }

            // Lengths over one hour use hh:mm:ss and shorter ones use mm:ss, with each part padded
            // to two digits: 3725 gives "01:02:05" and 125 gives "02:05".
            if (playLength > OneHour)
            {
                int hour = (int)playLength / OneHour;
                int minutes = (int)(playLength % OneHour) / 60;
                int seconds = (int)(playLength % OneHour) % 60;
                return (String.Format("{0:d2}:{1:d2}:{2:d2}", hour, minutes, seconds));
            }
            else
            {
                return (String.Format("{0:d2}:{1:d2}", (int)playLength / 60, (int)playLength % 60));
            }
        }

        /// <summary>
        /// 파일 사이즈가 들어오면 GB, MB, KB, B 단위로 표현
        /// </summary>
        /// <param name="filesize">파일 사이즈</param>
        /// <returns></returns>
        private string FileSizeParser(string filesize)
        {
            // The text must parse as a float. The method uses MB above 1048576 bytes, KB above
            // 1024 bytes, and bytes otherwise, with at most two decimals: 1536 gives "1.5 KB".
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

        #endregion Method

        #region Command

        #region CloseCommand
        private RelayCommand _CloseCommand;
        public ICommand CloseCommand
        {
            get
            {
                // Both commands are built lazily and can always execute. Each closes the
                // InfoBoxSingle passed as the command parameter, and any other parameter does
                // nothing.
                if (_CloseCommand == null) _CloseCommand = new RelayCommand(new Action<object>(CloseCommand_Execute),
                                                                                new Predicate<object>(canexecute => { return true; }));

                return _CloseCommand;
            }
        }
        public void CloseCommand_Execute(object sender)
        {
            InfoBoxSingle popup = sender as InfoBoxSingle;
            if (popup != null)
                popup.Close();
        }
        #endregion CloseCommand

        #region ConfirmCommand
        private RelayCommand _ConfirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                // Behaves exactly like CloseCommand.
                if (_ConfirmCommand == null) _ConfirmCommand = new RelayCommand(new Action<object>(ConfirmCommand_Execute),
                                                                                new Predicate<object>(canexecute => { return true; }));

                return _ConfirmCommand;
            }
        }
        public void ConfirmCommand_Execute(object sender)
        {
            InfoBoxSingle popup = sender as InfoBoxSingle;
            if (popup != null)
                popup.Close();
        }
        #endregion ConfirmCommand
        #endregion Command

    }
}
