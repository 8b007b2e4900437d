/*
 * Drives the video page for a connected device: it presents a DataTable of the device's videos,
 * whose columns come from MakeDataColumns, filters and totals it by memory type, keeps view,
 * grouping, thumbnail size and sort choices in the plugin settings, and starts playback on the
 * shared player. In the two Wi-Fi sync modes a row is played straight from its FilePath through a
 * DeviceVideoPlaylistProvider over the table. In every other mode the file is first copied into
 * TempPath by a background wait thread and TransferToPC, and Player_CallBack calls
 * VideoPlayOnlyOne when the copy reports UPLOAD_END. Player events come back through
 * Player_Played, Player_PlayButtonClicked and the next/previous handlers, which share the
 * _loadplugin, _isPlaying and _isEnded flags to decide whether a click starts a new play.
 * BATVideoPlay and BATVideoStop run the same player steps as a scripted check and report the
 * outcome through EndTest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using Evvinor.Common.Util;
using Evvinor.Interface;
using Evvinor.Interface.Device;
using Evvinor.Interface.Framework;
using Evvinor.Interface.Multimedia;
using Evvinor.Interface.Multimedia.DRM;
using Evvinor.Interface.Multimedia.MediaPlay;
using Evvinor.Interface.Multimedia.Metadata;
using Evvinor.Interface.Util;
using Evvinor.Locale.Resources;
using Evvinor.MVVM;
using Evvinor.Plugin.DeviceCommonLib;
using Evvinor.Plugin.DeviceVideo.Properties;
using Evvinor.Plugin.DeviceVideo.Popup;
using Evvinor.UI.Dialogs;
using Evvinor.UI.Util;
using Evvinor.UI.Controls;
using Evvinor.Interface.MainUI;
using Evvinor.UI.Messages;

namespace Evvinor.Plugin.DeviceVideo
{
    public class DeviceVideoVM : DeviceCommBaseVM
    {
        /// <summary>
        /// Number of waits allowed when the old temp copy is locked; with
        /// WaitReleaseVideoHandleTime of 500 ms this allows up to 3 seconds of waiting before the
        /// transfer goes ahead anyway.
        /// </summary>
        private const int WaitReleaseVideoHandle = 6;
        private const int WaitReleaseVideoHandleTime = 500;

        /// <summary>
        /// Thread that deletes the previous temp copy before a transfer. PlayVideoFileWithWait and
        /// Dispose abort it, and the thread clears this field itself when it finishes.
        /// </summary>
        private Thread _waitReleaseVideoHandleThread;
        /// <summary>
        /// Schema clone of ItemsTable that holds the single row MTPShowAlbumArt hands to the player
        /// as a one-item playlist; created on first use and cleared on each call.
        /// </summary>
        private DataTable _dtForMTP;
        /// <summary>
        /// Table row of the video being copied for playback, looked up by FilePath and Position
        /// just before the transfer, so Player_CallBack can flag LinkError on it when the copy
        /// fails. HideMoviePlayer and PlayStop clear it.
        /// </summary>
        private DataRow TempDRForMTP;

        private ViewType _videoViewType = ViewType.NONE;

        public bool IsShowPlayList
        {
            get { return _isShowPlayList; }
            set { _isShowPlayList = false; OnPropertyChanged("IsShowPlayList"); }
        }
        private bool _isShowPlayList;
                             
        /// <summary>
        /// Backing value of ThumbnailSliderValue. The getter overwrites it with the size stored for
        /// the current grouping, so 187.5 matters only to the setter's comparison before the first
        /// read.
        /// </summary>
        private double _ThumbnailSliderValue = 187.5;

        /// <summary>
        /// BATPlayerCallback signals this when the test transfer finishes or is cancelled, and
        /// BATVideoPlay blocks on it. As an AutoResetEvent, each Set releases one WaitOne and then
        /// resets itself.
        /// </summary>
        private AutoResetEvent BATWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// BATPlayerCallback sets this on any reported error; BATVideoPlay reads it after the wait
        /// and clears it.
        /// </summary>
        private bool BATIsTransferFailOrCancel;

        public ViewType VideoViewType
        {
            get
            {
                return _videoViewType;
            }
            set
            {
                if (_videoViewType != value)
                {
                    _videoViewType = value;
                    // Keeps IsThumbnailViewSelected in step with the new view type before the
                    // value is persisted.
                    SetIsThumbnailSelected();
                    // Saved as its enum integer, which VideoManagerViewLoadedCommand casts back on
                    // load.
                    Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoListViewType = (int)_videoViewType;
                    // A failed save is only traced. The new view type still applies in memory but
                    // is not persisted.
                    try
                    {
                        Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.Save();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message + e.StackTrace);
                    }
                }

                // Raised outside the change test, so every assignment notifies, including one that
                // passes the current value.
                OnPropertyChanged("VideoViewType");
            }
        }

        private VideoGroupingKind _GroupType;
        public VideoGroupingKind GroupingType
        {
            get { return _GroupType; }
            set
            {
                if (_GroupType != value)
                {
                    _GroupType = value;
                    // Stored as the enum integer, which VideoManagerViewLoadedCommand_Execute
                    // casts back when the view loads.
                    Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoThumbnailType = (int)_GroupType;

                    try
                    {
                        Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.Save();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message + e.StackTrace);
                    }
                }

                // Both notifications and GetSortType run on every assignment. The slider getter
                // reads a separate stored size for each grouping, and the sort direction is kept
                // per grouping family, so both must be reloaded when the grouping changes.
                OnPropertyChanged("GroupingType");
                OnPropertyChanged("ThumbnailSliderValue");
                GetSortType();
            }
        }

        /// <summary>
        /// Thumbnail size is stored per grouping. Month, Year and Folder each have their own
        /// setting, and Day, Tag and None share VideoDayThumbnailSize. Example: with Year grouping,
        /// setting 200 writes VideoYearThumbnailSize, and after a switch to Day the getter reads
        /// VideoDayThumbnailSize instead.
        /// </summary>
        public double ThumbnailSliderValue
        {
            get
            {
                if (GroupingType == VideoGroupingKind.Month)
                    _ThumbnailSliderValue = Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoMonthThumbnailSize;
                else if (GroupingType == VideoGroupingKind.Year)
                    _ThumbnailSliderValue = Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoYearThumbnailSize;
                else if (GroupingType == VideoGroupingKind.Folder)
                    _ThumbnailSliderValue = Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoFolderThumbnailSize;
                else
                    _ThumbnailSliderValue = Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoDayThumbnailSize;

                return _ThumbnailSliderValue;
            }
            set
            {
                // The comparison is against the field that the last get refreshed. A changed value
                // is saved at once to the setting of the current grouping.
                if (_ThumbnailSliderValue != value)
                {
                    _ThumbnailSliderValue = value;
                    OnPropertyChanged("ThumbnailSliderValue");

                    if (GroupingType == VideoGroupingKind.Month)
                        Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoMonthThumbnailSize = _ThumbnailSliderValue;
                    else if (GroupingType == VideoGroupingKind.Year)
                        Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoYearThumbnailSize = _ThumbnailSliderValue;
                    else if (GroupingType == VideoGroupingKind.Folder)
                        Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoFolderThumbnailSize = _ThumbnailSliderValue;
                    else
                        Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoDayThumbnailSize = _ThumbnailSliderValue;

                    Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Column names of the item table. Every Rows.Find in this class passes FilePath and
        /// Position, in that order, as the key. LinkError and PlayState are the per-row flags the
        /// play paths write: PlayState becomes 0 on the row being played, and ResetPlayState sets
        /// it back to 2.
        /// </summary>
        protected override string[] MakeDataColumns
        {
            get
            {
                string[] mappingname = {
									   "IsListing", 
									   "LinkError",
                                       "PlayState",
									   "FileName",
                                       "PlayLength",
									   "CreateDate",
									   "ModifyDate",
									   "FileSize",
									   "Width",
                                       "Height",
                                       "FileWidth",
                                       "Position",
									   "FilePath",  
                                       "OriPlayTime",
                                       "VolumeInfo",
                                       "PUOID",
                                       "VideoThumbnail",
                                       "ShootingDate",
                                       "DatePictured"
                                   };
                return mappingname;
            }
        }

        /// <summary>
        /// Main view, taken from DeviceVideoPlugin.MainView in Initialization;
        /// stl_Selector_ListView looks up its resources here.
        /// </summary>
        public DeviceVideoView DeviceVV { get; set; }

        /// <summary>
        /// Temp folder for the copies made before playback, captured from TempFolderPath in
        /// Initialization. File names are appended to it with plain concatenation, so it must
        /// already end with a directory separator.
        /// </summary>
        private string TempPath { get; set; }

        private StyleSelector _listViewItemStyleSelector;
        public StyleSelector ListViewItemStyleSelector
        {
            get { return _listViewItemStyleSelector; }
            set { _listViewItemStyleSelector = value; OnPropertyChanged("ListViewItemStyleSelector"); }
        }

        private Style _listViewItemContainerStyle;
        public Style ListViewItemContainerStyle
        {
            get { return _listViewItemContainerStyle; }
            set { _listViewItemContainerStyle = value; OnPropertyChanged("ListViewItemContainerStyle"); }
        }

        /// <summary>
        /// Resolved lazily from DeviceVV's resources, so Initialization must have run first. If the
        /// resource is missing or is not an MdiStyleSelector, the getter returns null and looks it
        /// up again on the next read.
        /// </summary>
        private StyleSelector _stl_Selector_ListView;
        public StyleSelector stl_Selector_ListView
        {
            get
            {
                if (_stl_Selector_ListView == null)
                {
                    _stl_Selector_ListView = DeviceVV.FindResource("stl_ItemContainerStyleSelector") as MdiStyleSelector;
                }
                return _stl_Selector_ListView;
            }
        }

        /// <summary>
        /// Sets PlayState to 2 on every row that holds another value, which clears the 0 that
        /// SetDataRowValue writes on the playing row. Called before each new play and on stop.
        /// </summary>
        public void ResetPlayState()
        {
            if (_itemsTable == null || ItemsTable.Rows.Count == 0)
                return;

            // DataTable.Select returns an empty array, not null, when no row matches, so in that
            // case the loop does nothing.
            DataRow[] rows = ItemsTable.Select("PlayState<>2");
            if (rows != null)
            {
                foreach (DataRow row in rows)
                {
                    row["PlayState"] = 2;
                }
            }
        }

        /// <summary>
        /// When bPreDropLoad is true, Initialization is skipped, and DeviceVV, TempPath and the
        /// connection info stay unset until it is called. The RowChanged hook only records that the
        /// table has received a row, which OnPluginLoaded reads through firstListRow.
        /// </summary>
        public DeviceVideoVM(DeviceVideoPlugin deviceVideoPlugin, bool bPreDropLoad) : base(deviceVideoPlugin, EContentsType.VIDEO)
        {            
            if (!bPreDropLoad)
                Initialization(deviceVideoPlugin);
            _itemsTable.RowChanged += new DataRowChangeEventHandler(ItemsTable_RowChanged);
            this.Type = ManagerType.MULTIMEDIA;
        }

        /// <summary>
        /// One-way latch: the first row change sets firstListRow, and nothing resets it while this
        /// instance lives.
        /// </summary>
        void ItemsTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (!firstListRow)
            {
                firstListRow = true;
            }
        }

        #region ViewChangedByConnectionMode

        /// <summary>
        /// Bindable copy of ConMode, refreshed by ViewChangeByConnectionMode; until that runs it
        /// holds the Wi-Fi PC sync value.
        /// </summary>
        private ConnectionMode _ConnectMode = ConnectionMode.WIFI_PC_SYNC;
        public ConnectionMode ConnectMode
        {
            get { return _ConnectMode; }
            set { _ConnectMode = value; OnPropertyChanged("ConnectMode"); }
        }

        #endregion

        #region UnloadMainMenuCommand

        /// <summary>
        /// Removes the player handlers that InitializePlayer added, split by the same Wi-Fi sync
        /// test, and closes the _loadplugin gate before the base class unloads.
        /// </summary>
        public override void UnloadMainMenuCommand()
        {
            if (ConMode == ConnectionMode.WIFI_PC_SYNC || ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
            {
                Player.Played -= Player_Played;
                Player.PlayButtonClicked -= Player_PlayButtonClicked;               
                Player.NextItemPlayed -= NextItemPlayed;              
                Player.PrevItemPlayed -= PrevItemPlayed;
                Player.Stopped -= Player_Stopped;
                Player.Ended -= Player_Ended;
            }
            else
            {
                Player.Played -= Player_Played;
                Player.PlayButtonClicked -= Player_PlayButtonClicked;
                Player.Stopped -= Player_Stopped;
            }

            _loadplugin = false;

            base.UnloadMainMenuCommand();
        }

        #endregion

        #region Common Interface
        /// <summary>
        /// DeviceVideoPlugin must be assigned before DeviceVV, which is read from its MainView.
        /// TempPath is copied once here, so a later change of TempFolderPath is not seen.
        /// </summary>
        public void Initialization(DeviceVideoPlugin deviceVideoPlugin)
        {
            DeviceVideoPlugin = deviceVideoPlugin;
            this.DeviceVV = this.DeviceVideoPlugin.MainView as DeviceVideoView;

            InitPluginContextMenu();

            TempPath = this.TempFolderPath;

            base.InitConnectionInfo();
        }

        /// <summary>
        /// Syncs IsThumbnailViewSelected with the stored view type and sets UIUpdate.
        /// </summary>
        public void OnPluginLoad()
        {
            SetIsThumbnailSelected();

            UIUpdate = true;
        }

        private void SetIsThumbnailSelected()
        {
            ViewType vt = this.VideoViewType;

            if (vt == ViewType.THUMBNAIL)
                IsThumbnailViewSelected = true;
            else
                IsThumbnailViewSelected = false;
        }

        /// <summary>
        /// Both view commands go through VideoViewType, so the choice is saved to settings and
        /// IsThumbnailViewSelected follows it.
        /// </summary>
        public override void ShowThumbnailViewCommand_Execute(object sender)
        {            
            this.VideoViewType = ViewType.THUMBNAIL;
        }

        public override void ShowListViewCommand_Execute(object sender)
        {
            this.VideoViewType = ViewType.GRID;
        }

        #endregion

        #region Common Memory Commands
        private RelayCommand _wholeMemoryCheckCommand;
        public ICommand WholeMemoryCheckCommand
        {
            get
            {
                if (_wholeMemoryCheckCommand == null)
                {
                    _wholeMemoryCheckCommand = new RelayCommand(WholeMemoryCheckCommand_Execute, (canexecute) =>
                    {
                        return true;
                    });
                }
                return _wholeMemoryCheckCommand;
            }
        }

        /// <summary>
        /// Memory the view is showing. Both memory-type setters and SetMemoryType write it, and
        /// every side-bar visibility property reads it.
        /// </summary>
        private EMemoryType _UseViewMemorytype;
        public EMemoryType UseViewEMemoryType
        {
            get
            {
                return _UseViewMemorytype;
            }
            set
            {
                _UseViewMemorytype = value;
                OnPropertyChanged("UseViewEMemoryType");
            }
        }

        /// <summary>
        /// _type is also the filter that SetStatusBarInfo applies. WholeMemoryCheckCommand_Execute
        /// writes it directly, without going through this setter.
        /// </summary>
        private EMemoryType _type = EMemoryType.TOTAL;
        public EMemoryType MemoryType
        {
            get
            {
                return _type;
            }
            set
            {               
                if (_type == value)
                    return;

                // The status bar is recomputed, the table is replaced with ReflashData_MemType's
                // result, and the selection is cleared, all before MemoryType is announced, so
                // bindings see an empty selection on the new table.
                _type = value;
                SetStatusBarInfo();
                _itemsTable = ReflashData_MemType(_type);
                if (SelectedItems != null && SelectedItems.Count > 0)
                    SelectedItems.Clear();
                if (this.SelectedItem != null)
                    this.SelectedItem = null;
                OnPropertyChanged("MemoryType");
                UseViewEMemoryType = _type;
                SideBarVisbility();
            }

        }

        /// <summary>
        /// Same steps as MemoryType for a second memory selector, but the value is kept in its own
        /// _th_type field.
        /// </summary>
        private EMemoryType _th_type = EMemoryType.TOTAL;
        public EMemoryType TH_MemoryType
        {
            get
            {
                return _th_type;
            }
            set
            {
                if (_th_type == value)
                    return;

                _th_type = value;
                SetStatusBarInfo();
                _itemsTable = ReflashData_MemType(_th_type);
                if (SelectedItems != null && SelectedItems.Count > 0)
                    SelectedItems.Clear();
                if (this.SelectedItem != null)
                    this.SelectedItem = null;
                OnPropertyChanged("TH_MemoryType");
                UseViewEMemoryType = _th_type;
                SideBarVisbility();
            }
        }

        /// <summary>
        /// Re-raises the four side-bar visibilities. They have no setters and derive only from
        /// UseViewEMemoryType and the IsExist flags.
        /// </summary>
        private void SideBarVisbility()
        {
            OnPropertyChanged("TotalSideBarVisbility");
            OnPropertyChanged("Inter1SideBarVisbility");
            OnPropertyChanged("Inter2SideBarVisbility");
            OnPropertyChanged("Inter3SideBarVisbility");
        }

        /// <summary>
        /// Hidden in the TOTAL view. Otherwise it finds the first memory that exists, in the order
        /// INTERNAL, INTERNAL_2, INTERNAL_3, EXTERNAL_1, and is hidden when that memory is shown
        /// and visible when another one is. Example: internal memory and a card exist and
        /// EXTERNAL_1 is shown; the first branch sees a view other than INTERNAL and returns
        /// Visible. With no memory flagged it stays Hidden.
        /// </summary>
        public Visibility TotalSideBarVisbility
        {
            get
            {
                if (UseViewEMemoryType == EMemoryType.TOTAL)
                    return Visibility.Hidden;
                else
                {
                    if (IsExistInternalMemory)
                    {
                        if (UseViewEMemoryType == EMemoryType.INTERNAL)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else if (IsExistInternalMemory_2)
                    {
                        if (UseViewEMemoryType == EMemoryType.INTERNAL_2)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else if (IsExistInternalMemory_3)
                    {
                        if (UseViewEMemoryType == EMemoryType.INTERNAL_3)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else if (IsExistExternalMemory)
                    {
                        if (UseViewEMemoryType == EMemoryType.EXTERNAL_1)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else
                        return Visibility.Hidden;

                }
            }
        }

        /// <summary>
        /// Collapsed when INTERNAL does not exist. In TOTAL it is visible only if some later memory
        /// exists, and in INTERNAL it is hidden. For any other view it takes the next existing
        /// memory after INTERNAL and is hidden while that one is shown. Example: only INTERNAL and
        /// EXTERNAL_1 exist and EXTERNAL_1 is shown; the INTERNAL_2 and INTERNAL_3 tests fail, the
        /// EXTERNAL_1 test matches, and it returns Hidden.
        /// </summary>
        public Visibility Inter1SideBarVisbility
        {
            get
            {
                if (!IsExistInternalMemory)
                    return Visibility.Collapsed;
                else
                {
                    if (UseViewEMemoryType == EMemoryType.TOTAL)
                    {
                        if (IsExistInternalMemory_2 || IsExistInternalMemory_3 || IsExistExternalMemory)
                            return Visibility.Visible;
                        else
                            return Visibility.Hidden;
                    }
                    else if (UseViewEMemoryType == EMemoryType.INTERNAL)
                        return Visibility.Hidden;
                    else if (IsExistInternalMemory_2)
                    {
                        if (UseViewEMemoryType == EMemoryType.INTERNAL_2)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else if (IsExistInternalMemory_3)
                    {
                        if (UseViewEMemoryType == EMemoryType.INTERNAL_3)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else if (IsExistExternalMemory)
                    {
                        if (UseViewEMemoryType == EMemoryType.EXTERNAL_1)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else
                        return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Same scheme for INTERNAL_2. It is Collapsed when INTERNAL_2 is absent. For TOTAL or
        /// INTERNAL it is visible only if INTERNAL_3 or EXTERNAL_1 exists, and it is hidden while
        /// INTERNAL_2 is shown. For any other view it is hidden when the next existing memory after
        /// INTERNAL_2 is shown and visible when a different one is.
        /// </summary>
        public Visibility Inter2SideBarVisbility
        {
            get
            {
                if (!IsExistInternalMemory_2)
                    return Visibility.Collapsed;
                else
                {
                    if (UseViewEMemoryType == EMemoryType.TOTAL || UseViewEMemoryType == EMemoryType.INTERNAL)
                    {
                        if (IsExistInternalMemory_3 || IsExistExternalMemory)
                            return Visibility.Visible;
                        else
                            return Visibility.Hidden;
                    }
                    else if (UseViewEMemoryType == EMemoryType.INTERNAL_2)
                        return Visibility.Hidden;
                    else if (IsExistInternalMemory_3)
                    {
                        if (UseViewEMemoryType == EMemoryType.INTERNAL_3)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else if (IsExistExternalMemory)
                    {
                        if (UseViewEMemoryType == EMemoryType.EXTERNAL_1)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else
                        return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Same scheme for INTERNAL_3. It is Collapsed when INTERNAL_3 is absent and hidden while
        /// INTERNAL_3 or EXTERNAL_1 is shown. Any other view makes it visible only when EXTERNAL_1
        /// exists.
        /// </summary>
        public Visibility Inter3SideBarVisbility
        {
            get
            {
                if (!IsExistInternalMemory_3)
                    return Visibility.Collapsed;
                else
                {
                    if (UseViewEMemoryType == EMemoryType.TOTAL || UseViewEMemoryType == EMemoryType.INTERNAL ||
                        UseViewEMemoryType == EMemoryType.INTERNAL_2)
                    {
                        if (IsExistExternalMemory)
                            return Visibility.Visible;
                        else
                            return Visibility.Hidden;
                    }
                    else if (UseViewEMemoryType == EMemoryType.INTERNAL_3)
                        return Visibility.Hidden;
                    else if (IsExistExternalMemory)
                    {
                        if (UseViewEMemoryType == EMemoryType.EXTERNAL_1)
                            return Visibility.Hidden;
                        else
                            return Visibility.Visible;
                    }
                    else
                        return Visibility.Hidden;
                }
            }
        }

        //wait the player release
        private void ReleaseVideoHandle()
        {
            // Closes the handle only when this plugin owns the shared player, so another plugin's
            // playback is left alone. The result is only logged, and callers continue whether or
            // not the handle closed.
            if (this.Player.OwnerPlugin == this.DeviceVideoPlugin)
            {
                bool success = this.Plugin.PluginHost.Player.CloseHandle();
                THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> Release Video Handle result is {0}", success.ToString()));
            }
        }
        public override void ReflashData()
        {
            //wait the player release
            ReleaseVideoHandle();
        }

        /// <summary>
        /// Maps the radio button's Name to a memory type; any unrecognised name means TOTAL. It
        /// writes _type directly, so unlike the MemoryType setter it raises no change notification,
        /// leaves UseViewEMemoryType unchanged and does not refresh the side-bar visibilities.
        /// </summary>
        public void WholeMemoryCheckCommand_Execute(object sender)
        {
            RadioButton rd;
            rd = sender as RadioButton;
            if (rd == null)
                return;

            switch (rd.Name)
            {
                case "ui_rdb_Internal":
                    _type = EMemoryType.INTERNAL;
                    break;
                case "ui_rdb_Internal_2":
                    _type = EMemoryType.INTERNAL_2;
                    break;
                case "ui_rdb_Internal_3":
                    _type = EMemoryType.INTERNAL_3;
                    break;
                case "ui_rdb_external_1":
                    _type = EMemoryType.EXTERNAL_1;
                    break;
                case "ui_rdb_external_2":
                    _type = EMemoryType.EXTERNAL_2;
                    break;
                default:
                    _type = EMemoryType.TOTAL;
                    break;
            }

            SetStatusBarInfo();
            _itemsTable = ReflashData_MemType(_type);
            if (SelectedItems != null && SelectedItems.Count > 0)
                SelectedItems.Clear();
            if (this.SelectedItem != null)
                this.SelectedItem = null;
        }

        /// <summary>
        /// Makes VideoManagerViewLoadedCommand_Execute restore settings only on the first Loaded
        /// event of this instance.
        /// </summary>
        private bool IsLoaded { get; set; }

        private RelayCommand _VideoManagerViewLoadedCommand;
        public ICommand VideoManagerViewLoadedCommand
        {
            get
            {
                if (_VideoManagerViewLoadedCommand == null)
                {
                    _VideoManagerViewLoadedCommand = new RelayCommand((execute) =>
                    {
                        VideoManagerViewLoadedCommand_Execute();
                    }, (canexecute) =>
                    {
                        return true;
                    });
                }

                return _VideoManagerViewLoadedCommand;
            }
        }

        /// <summary>
        /// VideoViewType is restored before GroupingType because the GroupingType setter calls
        /// GetSortType, which reloads the sort direction only in thumbnail view. The integer casts
        /// accept any stored number, including one that matches no enum member.
        /// </summary>
        public void VideoManagerViewLoadedCommand_Execute()
        {
            if (!IsLoaded)
            {
                IsLoaded = true;
                VideoViewType = (ViewType)Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoListViewType;
                GroupingType = (VideoGroupingKind)Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoThumbnailType;
                OnPropertyChanged("ThumbnailSliderValue");
            }
        }
        #endregion

        #region Common Property

        #endregion

        #region --- LoadGridViewCommand ---

        private RelayCommand _LoadGridViewCommand;
        public ICommand LoadGridViewCommand
        {
            get
            {
                if (_LoadGridViewCommand == null)
                {
                    _LoadGridViewCommand = new RelayCommand(LoadGridViewCommand_Execute, (canexecute) =>
                        {
                            return true;
                        });
                }

                return _LoadGridViewCommand;
            }
        }

        /// <summary>
        /// The first call stores the MultiDragListView sent by the view and passes true to
        /// SetMainMenuCommand; later calls pass false. While no list view has been stored, a sender
        /// of any other type makes the call return.
        /// </summary>
        public void LoadGridViewCommand_Execute(object sender)
        {
            if (_mdListView == null)
            {
                _mdListView = sender as MultiDragListView;
                if (_mdListView == null)
                {
                    return;
                }
                SetMainMenuCommand(true);
            }
            else
            {
                SetMainMenuCommand(false);
            }

            // Data is reloaded only before the first listing or after the privacy lock was
            // cancelled. Before that, connection info is rebuilt for a Wi-Fi disk connection and
            // whenever no current device info exists.
            if (!IsListed || this.Plugin.DeviceHost.IsPrivacyLockCanceled)
            {
                if (this.DevInfo_Internal != null &&
                    ((this.DevInfo_Internal.ConnectionMode == ConnectionMode.ON_DISK) &&
                    (DevInfo_Internal.Parent.DeviceConnectionMode == DeviceConnectMode.WIFI_MODE ||
                    DevInfo_Internal.Parent.DeviceConnectionMode == DeviceConnectMode.PBA_WIFIMODE)))
                {
                    InitConnectionInfo();
                }

                if (null == this.DevInfo_Current)
                {
                    InitConnectionInfo();
                }

                DataLoading(false);

            }
        }

        #endregion

        #region Multimedia Plug-in
        public DeviceVideoPlugin DeviceVideoPlugin { get; set; }

        /// <summary>
        /// Set by ItemsTable_RowChanged. In copy modes, OnPluginLoaded clears an idle player's
        /// Source only after the table has had a row.
        /// </summary>
        private bool firstListRow = false;

        #region Player

        /// <summary>
        /// One selected row opens the single-item info box. More than one opens the multi-item box,
        /// which is told whether the device is on MTP. With nothing selected, no box opens.
        /// </summary>
        public override void ViewPropertiesCommand_Execute(object sender)
        {
            if (this.SelectedItems.Count == 1)
            {
                InfoBoxSingle popup = new InfoBoxSingle();
                popup.DataContext = new InfoBoxSingleVM(this.DeviceVideoPlugin, this.SelectedItems, this.ConMode);

                EvvinorPopupFrame.Show(Application.Current.MainWindow, popup, Res.MNU_VideoInfo, true);
            }
            else if (this.SelectedItems.Count > 1)
            {
                InfoBoxMulti popup = new InfoBoxMulti();
                popup.DataContext = new InfoBoxMultiVM(this.SelectedItems, this.ConMode == ConnectionMode.ON_MTP);

                EvvinorPopupFrame.Show(Application.Current.MainWindow, popup, Res.MNU_VideoInfo, true);
            }
        }

        /// <summary>
        /// An empty or missing selection shows totals for the whole memory view; otherwise the
        /// totals cover the selection.
        /// </summary>
        public override void SetContentsInfo()
        {
            if (this.SelectedItems == null || this.SelectedItems.Count == 0)
            {
                this.SetStatusBarInfo();
            }
            else
            {
                this.StatusBarItemInfo();
            }
        }

        /// <summary>
        /// In the Wi-Fi sync modes, selecting a row while this plugin owns an idle player points
        /// Player.Source at that row's FilePath. In copy modes, selection leaves the player alone.
        /// </summary>
        public override object SelectedItem
        {
            get
            {
                return base.SelectedItem;
            }
            set
            {
                base.SelectedItem = value;
                if (this.ConMode == ConnectionMode.WIFI_PC_SYNC || this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
                {
                    if (this.Player.OwnerPlugin == this.Plugin)
                    {
                        DataRowView drv = value as DataRowView;
                        if (drv != null)
                        {
                            if (this.Player.IsPlaying == false)
                            {
                                this.Player.Source = drv.Row["FilePath"].ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Totals FileSize and OriPlayTime over the selected rows, reading a blank value as 0 and
        /// skipping deleted or detached rows. A single row uses MSG_ContentsInfo, and several rows
        /// use MSG_ContentsInfo_Multi with the count. The play length is left out when its total is
        /// 0, and nothing is written when PluginHost is null.
        /// </summary>
        protected void StatusBarItemInfo()
        {
            string itemCount = this.SelectedItems.Count.ToString();
            long playtime = 0;
            long filesize = 0;

            if (itemCount.Equals("0"))
            {
                this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo_Multi, itemCount);
            }
            else
            {
                //itemCount는 CommaString이 붙어있어서 id연산이 안되는 상황입니다.
                //수치연산을 위해 itemCount변수를 재활용한 코드여서 삽입 코드 위치로 이동 했습니다.
                itemCount = String.Format("{0:N0}", long.Parse(itemCount));

                // Example: two rows with FileSize 1000 and "" and OriPlayTime 60 and "" give a
                // filesize of 1000 and a playtime of 60.
                foreach (DataRowView row in this.SelectedItems)
                {
                    if (row.Row.RowState != DataRowState.Deleted && row.Row.RowState != DataRowState.Detached)
                    {
                        filesize += long.Parse(row["FileSize"].ToString() == "" ? "0" : row["FileSize"].ToString());
                        playtime += long.Parse(row["OriPlayTime"].ToString() == "" ? "0" : row["OriPlayTime"].ToString());
                    }
                }

                if (this.Plugin.PluginHost == null)
                    return;

                if (this.SelectedItems.Count == 1)
                {
                    if (playtime == 0)
                    {
                        this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo + ", {0}", this.Plugin.PluginHost.MetadataManager.GetFileSizeString(filesize));
                    }
                    else
                    {
                        this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo + ", {0}, {1}", this.Plugin.PluginHost.MetadataManager.GetPlayLengthString(playtime), this.Plugin.PluginHost.MetadataManager.GetFileSizeString(filesize));
                    }
                }
                else
                {
                    if (playtime == 0)
                        this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo_Multi, itemCount) + String.Format(", {0}", this.Plugin.PluginHost.MetadataManager.GetFileSizeString(filesize));
                    else
                        this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo_Multi, itemCount) + String.Format(", {0}, {1}", this.Plugin.PluginHost.MetadataManager.GetPlayLengthString(playtime), this.Plugin.PluginHost.MetadataManager.GetFileSizeString(filesize));
                }
            }
        }

        public override void ViewChangeByConnectionMode()
        {
            ConnectMode = this.ConMode;
        }

        #region PopUpMoviePlayer

        /// <summary>
        /// Plays a row through the shared playlist. Play states are reset first. If the player's
        /// Source differs from the row's path, PlayAt is called with the row's index in
        /// PlayListProvider. A failed PlayAt flags LinkError, shows the not-supported notice when
        /// the file exists or the device error box when it does not, and reopens the _loadplugin
        /// gate. Otherwise the file name is shown and the row's PlayState is set to 0.
        /// </summary>
        private void PopUpMoviePlayer(DataRowView selectedItem)
        {
            ResetPlayState();

            if (selectedItem == null) 
                return;

            string filename = selectedItem["FileName"] as string;

            string filepath = GetFilePath(selectedItem);

            int index = PlayListProvider.GetIndexOf(selectedItem);

            if (this.Player.Source != filepath)
            {
                bool playat = this.Plugin.PluginHost.Player.PlayAt(index, this.Plugin);

                if (playat == false)
                {
                    selectedItem.Row["LinkError"] = true;
                    if(File.Exists(filepath) == true)
                    {
                        NotSupportMessage();
                    }
                    else
                    {
                        THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> At PopupMoviePlayer file[{0}] not exist", filepath));
                        if (PopUpErrorMsgBox(this.CheckedDeviceName))
                            RefreshList();
                    }                    
                    _loadplugin = true;
                    return;
                }
            }
            this.Plugin.PluginHost.Player.DisplayMessageMain = String.Format("{0}", filename);
            this.SetDataRowValue(selectedItem.Row["FilePath"].ToString(), selectedItem.Row["Position"].ToString(), "PlayState", 0);
        }

        /// <summary>
        /// Plays a path directly, with no playlist: it sets the display name and Source, then calls
        /// Play with this plugin as owner.
        /// </summary>
        private void PopUpMoviePlayer(string strFilePath)
        {
            string filename = System.IO.Path.GetFileName(strFilePath);
            this.Plugin.PluginHost.Player.DisplayMessageMain = String.Format("{0}", filename);
            this.Plugin.PluginHost.Player.Source = strFilePath;
            this.Plugin.PluginHost.Player.Play(this.Plugin);
        }
        
        /// <summary>
        /// Finds the row by its FilePath and Position key and changes one column inside
        /// BeginEdit/EndEdit, so the change is committed, and RowChanged raised, at EndEdit. A row
        /// that is not found is skipped without error.
        /// </summary>
        public void SetDataRowValue(string filePath, string Position, string columnName, object newValue)
        {
            DataRow dr = _itemsTable.Rows.Find(new object[] { filePath, Position });
            if (dr != null)
            {
                dr.BeginEdit();
                dr[columnName] = newValue;
                dr.EndEdit();
            }
        }

        #endregion

        private RelayCommand _DoubleClickPlayCommand;
        public ICommand DoubleClickPlayCommand
        {
            get
            {
                if (_DoubleClickPlayCommand == null)
                {
                    _DoubleClickPlayCommand = new RelayCommand(DoubleClickPlayCommand_Execute,
                        DoubleClickPlayCommand_CanExecute);
                }

                return _DoubleClickPlayCommand;
            }
        }

        /// <summary>
        /// Double-click on the list. Clicks on a column header, outside any item, or on a row's
        /// check box (the box itself, or an Image or Grid templated inside it) are ignored. The row
        /// used is the one at SelectedIndex, or the first row when nothing is selected.
        /// </summary>
        public void DoubleClickPlayCommand_Execute(object sender)
        {
            if (sender is System.Windows.Input.MouseButtonEventArgs)
            {
                System.Windows.Input.MouseButtonEventArgs me = sender as System.Windows.Input.MouseButtonEventArgs;
                UIElement element = me.OriginalSource as UIElement;
                if (element != null)
                {
                   
                    GridViewColumnHeader header = VisualTreeSearch.FindByParentType(element, typeof(GridViewColumnHeader)) as GridViewColumnHeader;
                    if (header != null)
                    {
                        return;
                    }

                    ListViewItem item = VisualTreeSearch.FindByParentType(element, typeof(ListViewItem)) as ListViewItem;
                    if (item == null)
                    {
                        return;
                    }

                    CheckBox checkbox = me.OriginalSource as CheckBox;
                    if (checkbox == null)
                    {
                        Image checkimage = me.OriginalSource as Image;
                        if(checkimage != null)                   
                            checkbox = checkimage.TemplatedParent as CheckBox;

                        Grid checkgrid = me.OriginalSource as Grid;
                        if (checkgrid != null)
                            checkbox = checkgrid.TemplatedParent as CheckBox;
                    }                    

                    if (checkbox != null)
                    {
                        return; // click the CheckBox, not do something
                    }
                }
            }

            DataRowView drv = null;
            
            // A SelectedIndex beyond the list's current items ends the call before GetItemAt would
            // throw.
            if (this.SelectedIndex >= this._mdListView.Items.Count)
                return;

            if (this.SelectedIndex > -1)
            {
                drv = this._mdListView.Items.GetItemAt(this.SelectedIndex) as DataRowView;
            }
            else
            {
                drv = this._mdListView.Items.GetItemAt(0) as DataRowView;
            }
            // PlayState 0 marks the row already loaded in the player. In Wi-Fi modes the player
            // resumes only when the playlist's current entry is this file; otherwise the code
            // falls through to a fresh play. In copy modes an idle player resumes and the method
            // returns either way, so no new copy is made.
            if (Int32.Parse(drv.Row["PlayState"].ToString()) == 0)
            {
                if (this.ConMode == ConnectionMode.WIFI_PC_SYNC || this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
                {
                    if (this.Player.PlayListProvider.Current == drv.Row["FilePath"].ToString())
                    {
                        this.Player.Play();

                        return;
                    }
                }
                else
                {
                    if (!this.Player.IsPlaying)
                    {
                        this.Player.Play();
                    }
                    return;
                }
            }

            // A FileSize of "0" is rejected with the not-supported dialog before any transfer or
            // PlayAt.
            if (drv.Row["FileSize"].ToString() == "0")
            {
                DeleteFailDialog popup = new DeleteFailDialog();
                popup.DataContext = new DeleteFailDialogVM(String.Format(Res.MSG_NotSupportedFilePormat2, drv.Row["FileName"].ToString(), this.Plugin.DeviceHelper.DeviceName));

                EvvinorPopupFrame.Show(Application.Current.MainWindow, popup, Res.MNU_Notice);
                return;
            }

            if (checkQCPAudioCodec(drv))
                return;
            else
            {
                // Wi-Fi modes play the device path directly. _isPlaying is set and the _loadplugin
                // gate closed first, so the Played event that follows does not start a second play
                // for the same click.
                if (this.ConMode == ConnectionMode.WIFI_PC_SYNC || this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
                {
                    _isPlaying = true;
                    _loadplugin = false;

                    this.VideoPlayOnlyOne();
                }
                else
                {
                    // Copy modes: .swf files are refused by extension, then the prepare popup is
                    // shown and TempDRForMTP is stored so that Player_CallBack can flag the row if
                    // the copy fails. Here the row is found in MusicTable, while Player_playMTP
                    // looks it up in _itemsTable.
                    DataRowView drvplay = null;

                    if (this.SelectedIndex > -1)
                    {
                        drvplay = this._mdListView.Items.GetItemAt(this.SelectedIndex) as DataRowView;
                    }
                    else
                    {
                        drvplay = this._mdListView.Items.GetItemAt(0) as DataRowView;
                    }

                    if (Path.GetExtension(drvplay.Row["FileName"].ToString()).ToLower().Equals(".swf"))
                    {
                        drvplay.Row["LinkError"] = true;
                        NotSupportMessage();
                        return;
                    }
                    _isPlaying = true;
                    _loadplugin = false;

                    this.TitleAsAMediaType = Res.MSG_VideoPlayPrepare;
                    this.SetDownloadProvider(Res.MSG_VideoPlayPrepare);

                    this.TempDRForMTP = MusicTable.Rows.Find(new object[] { drvplay.Row["FilePath"].ToString(), drvplay.Row["Position"].ToString() });

                    PlayVideoFileWithWait(drvplay);
                }
            }
        }

        /// <summary>
        /// Starts the copy-then-play sequence for one row. Any earlier wait thread is aborted
        /// first, so only one copy is prepared at a time. The player handle is released so the
        /// previous temp file can be deleted. The ready-to-play popup is queued on the dispatcher,
        /// and the work moves to a background thread, which does not keep the process alive.
        /// </summary>
        private void PlayVideoFileWithWait(DataRowView dataRow)
        {
            if (dataRow == null) return;

            if (_waitReleaseVideoHandleThread != null)
            {
                _waitReleaseVideoHandleThread.Abort();
                _waitReleaseVideoHandleThread = null;
            }

            //wait the player release
            ReleaseVideoHandle();

            //사용자에게 화면 플레이 된다는 정보를 제공하기 위해, 묘한 딜레이.
            Application.Current.Dispatcher.BeginInvoke(new NoParamTimerDelegete(this.PopupReadyToPlayInfo));
            _waitReleaseVideoHandleThread = new Thread(new ParameterizedThreadStart(VideoPlayWaitThreadFunc));
            _waitReleaseVideoHandleThread.IsBackground = true;
            _waitReleaseVideoHandleThread.Start(dataRow);
        }

        /// <summary>
        /// Runs on the wait thread and skips rows that are already deleted or detached. It removes
        /// an old copy at TempPath + FileName, retrying while the file is locked, then passes
        /// TransferToPC with Player_CallBack to the UI thread. The connection info is chosen from
        /// the row's Position, so the copy comes from the memory the row lives on.
        /// </summary>
        private void VideoPlayWaitThreadFunc(object file)
        {
            try
            {
                DataRowView dtr = file as DataRowView;

                if (dtr != null)
                {
                    if (dtr.Row.RowState != DataRowState.Deleted && dtr.Row.RowState != DataRowState.Detached)
                    {
                        IDeviceConnectionInfo ConInfoETC = this.GetConnectionInfo(dtr.Row["Position"].ToString());

                        string TempFullPath = TempPath + dtr.Row["FileName"].ToString();

                        int number = 0;

                        // Loop trace: a successful delete, or a disposed plugin, breaks at once.
                        // Each failed delete with number 0 through 5 sleeps 500 ms and releases
                        // the player handle again before retrying, and the seventh failure (number
                        // 6) breaks. The transfer is requested even when the file could not be
                        // deleted.
                        while (File.Exists(TempFullPath) == true)
                        {
                            try
                            {
                                if (this.Plugin.IsDispose == true)
                                {
                                    break;
                                }
                                File.Delete(TempFullPath);
                                THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> Delete previous file({0}) success", TempFullPath));
                                break;
                            }
                            catch (Exception e)
                            {
                                THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> Error : {0}", e.Message));
                                if (number < WaitReleaseVideoHandle)
                                {
                                    THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> Waiting for delete {0} - {1} time (+)", TempFullPath, number));

                                    Thread.Sleep(WaitReleaseVideoHandleTime);

                                    ReleaseVideoHandle();

                                    THNRLogger.OutputDebugString("[jdoe]<DeviceVideoVM> Waiting end(-)");
                                }
                                else
                                {
                                    break;
                                }
                            }
                            number++;
                        }
                        // The transfer starts on the UI thread and is skipped if the plugin was
                        // disposed, or lost its DeviceHelper, while this thread waited. A blank
                        // FileSize is passed as 0.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            if (!this.Plugin.IsDispose && this.DeviceVideoPlugin.DeviceHelper != null)
                            {
                                THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> Ready to save temp file({0})", TempFullPath));
                                this.DeviceVideoPlugin.DeviceHelper.TransferToPC(ConInfoETC, new string[] { dtr.Row["FilePath"].ToString() },
                                    ulong.Parse(dtr.Row["FileSize"].ToString() == "" ? "0" : dtr.Row["FileSize"].ToString()), TempPath,
                                    Player_CallBack, false, true);
                            }
                        }));
                    }
                }
            }
            catch (Exception e)
            {
                // If the ready-to-play popup is still open it is closed; the error itself is only
                // logged.
                if (_taskProviderForMTP != null)
                    this.EndPopupReadyToPlayInfo();
                THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> Video Play wait error : {0}", e.Message));
            }
            finally
            {
                // This clears the field in every outcome, so a later PlayVideoFileWithWait does
                // not try to Abort a thread that has already finished; a newer thread stays.
                Interlocked.CompareExchange(ref _waitReleaseVideoHandleThread, null, Thread.CurrentThread);
            }
        }

        /// <summary>
        /// Returns true when the file's metadata names the "QCELP Audio" codec, after flagging
        /// LinkError, showing the not-supported notice and reopening the _loadplugin gate. When no
        /// metadata is found, the file counts as playable.
        /// </summary>
        private bool checkQCPAudioCodec(DataRowView drv)
        {
            VideoMetadata videoMetadata = this.GetVideoMetadata(drv.Row["FilePath"].ToString());
            if (videoMetadata != null && videoMetadata.AudioCodec.Equals("QCELP Audio"))
            {
                NotSupportMessage();
                drv.Row["LinkError"] = true;
                _loadplugin = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Double-click play is enabled only when exactly one row is selected.
        /// </summary>
        public bool DoubleClickPlayCommand_CanExecute(object sender)
        {
            return (this.SelectedItems != null && this.SelectedItems.Count == 1);
        }

        private IPlayerControl _player;
        /// <summary>
        /// Taken from the plugin when it implements IPlayerControlFramework. Otherwise the getter
        /// returns null and tries the lookup again on each read.
        /// </summary>
        public IPlayerControl Player
        {
            get
            {
                if (null == this._player)
                {
                    IPlayerControlFramework player = this.Plugin as IPlayerControlFramework;
                    if (player != null)
                    {
                        this._player = player.Player;
                    }
                }
                return this._player;
            }
        }

        private DeviceVideoPlaylistProvider _playListProvider;
        /// <summary>
        /// Created on first read over the DefaultView of the table at that moment. Replacing
        /// _itemsTable does not rebuild it; only HideMoviePlayer and Dispose reset the field, so
        /// the next read wraps the current table.
        /// </summary>
        private DeviceVideoPlaylistProvider PlayListProvider
        {
            get
            {
                if (this._playListProvider == null)
                {
                    this._playListProvider = new DeviceVideoPlaylistProvider(this._itemsTable.DefaultView);
                }
                return this._playListProvider;
            }
        }

        /// <summary>
        /// Called when the plugin comes into view. In Wi-Fi modes an idle player is given this
        /// view's playlist. In copy modes an idle player has its Source cleared once the table has
        /// had rows. It then reloads the sort direction, syncs the thumbnail state and opens the
        /// _loadplugin gate, so the next Played or play-button event starts a fresh play.
        /// </summary>
        public void OnPluginLoaded()
        {
            InitializePlayer();

            if (this.ConMode == ConnectionMode.WIFI_PC_SYNC || this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
            {
                if (this.Player.IsPlaying == false)
                {
                    if (PlayListProvider != null && this.Player.PlayListProvider != PlayListProvider)
                    {
                        this.Player.PlayListProvider = this.PlayListProvider;
                    }
                }
            }
            else
            {
                if (this.Player.IsPlaying == false)
                {
                    if (firstListRow)
                    {
                        this.Player.Source = null;
                    }
                }
            }            
            GetSortType();
            SetIsThumbnailSelected();

            _loadplugin = true;

            UIUpdate = true;
        }

        /// <summary>
        /// Stops and releases the shared player only while its media type includes the VIDEO flag,
        /// and clears its owner so another plugin can take it. The playlist provider, the temp row
        /// and the play states are reset in every case.
        /// </summary>
        public void HideMoviePlayer()
        {
            EMediaType em = this.Plugin.PluginHost.Player.MediaType;
            if ((int)(em & EMediaType.VIDEO) > 0)
            {
                this.Plugin.PluginHost.Player.DisplayMessageMain = string.Empty;
                this.Plugin.PluginHost.Player.Close();
                this.Plugin.PluginHost.Player.CloseHandle();
                this.Plugin.PluginHost.Player.Source = null;

                this.Plugin.PluginHost.Player.ResetMediaPlayControl();
                this.Plugin.PluginHost.Player.OwnerPlugin = null;
            }

            if(_playListProvider != null)
            {
                _playListProvider = null;
            }

            this.TempDRForMTP = null;
            ResetPlayState();
        }

        /// <summary>
        /// Event wiring depends on the connection mode. Copy-based modes, all but the two Wi-Fi
        /// sync modes, subscribe to Played, Stopped and PlayButtonClicked only. The Wi-Fi sync
        /// modes also handle next, previous and ended. EventUnregister and UnloadMainMenuCommand
        /// split the modes with the same test, so a change here must stay in step with both.
        /// </summary>
        private void InitializePlayer()
        {
            if (this.ConMode != ConnectionMode.WIFI_PC_SYNC && this.ConMode != ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
            {
                this.Player.Played += Player_Played;
                this.Player.Stopped += Player_Stopped;
                this.Player.PlayButtonClicked += Player_PlayButtonClicked;
            }
            else
            {
                // _playListProvider is null inside this branch. So when the player's owner matches
                // the VideoManager type name by its ToString text, the player is closed and that
                // owner's playlist is detached.
                if (_playListProvider == null)
                {
                    if (this.Player.OwnerPlugin != null && this.Player.OwnerPlugin.ToString() == "Evvinor.Plugin.VideoManager.VideoManager")
                    {
                        this.Player.Close();
                        
                        if (this.Player.PlayListProvider != _playListProvider)
                        {
                            this.Player.PlayListProvider = _playListProvider;
                        }
                    }
                }
                this.Player.Played += Player_Played;
                this.Player.PlayButtonClicked += Player_PlayButtonClicked;
                this.Player.Stopped += Player_Stopped;
                this.Player.NextItemPlayed += NextItemPlayed;
                this.Player.PrevItemPlayed += PrevItemPlayed;
                this.Player.Ended += Player_Ended;
            }            
        }

        /// <summary>
        /// Copy-mode play started from the player, acting only while this plugin is the current
        /// page. With no selection, the first row is selected and used. A new copy starts unless
        /// the player is already playing a file with the same name, so pressing play on the playing
        /// row does nothing.
        /// </summary>
        private void Player_playMTP()
        {
            THNRLogger.OutputDebugString("[jdoe]<DeviceVideoVM> Player_playMTP(+)");
            if (this._mdListView == null)
                return;

            if (this.Plugin.PluginHost.PluginTree.CurrentPlugin == this.Plugin)
            {
                DataRowView drv = null;
                if (this.SelectedItem == null)
                {
                    this._mdListView.SelectedIndex = 0;
                    drv = this._mdListView.Items.GetItemAt(0) as DataRowView;
                }
                else
                {
                    drv = this.SelectedItem as DataRowView;
                }

                if (drv == null)
                    return;

                if (this.Player.Source == null || !(System.IO.Path.GetFileName(this.Player.Source).Equals(drv.Row["FileName"].ToString())) || this.Player.IsPlaying == false)
                {
                    if (Path.GetExtension(drv.Row["FileName"].ToString()).ToLower().Equals(".swf"))
                    {
                        drv.Row["LinkError"] = true;
                        NotSupportMessage();
                        _loadplugin = true;
                        return;
                    }

                    TempDRForMTP = this._itemsTable.Rows.Find(new object[] { drv.Row["FilePath"].ToString(), drv.Row["Position"].ToString() });

                    this.TitleAsAMediaType = Res.MSG_VideoPlayPrepare;
                    this.SetDownloadProvider(Res.MSG_VideoPlayPrepare);

                    PlayVideoFileWithWait(drv);
                }
            }
            THNRLogger.OutputDebugString("[jdoe]<DeviceVideoVM> Player_playMTP(-)");
        }

        /// <summary>
        /// Wi-Fi play started from the player. While this plugin is current, it installs its own
        /// playlist, moves the playlist cursor to the selected row, and plays that entry through
        /// PopUpMoviePlayer.
        /// </summary>
        private void Player_playUMS()
        {
            THNRLogger.OutputDebugString("[jdoe]<DeviceVideoVM> Player_playUMS(+)");

            //save the memory
            if ((this.Player.MediaType & EMediaType.AUDIO) == EMediaType.AUDIO)
            {
                // Only while this plugin is the current page is an audio item left in the player
                // closed and its playlist removed.
                if (this.Plugin.PluginHost.PluginTree.CurrentPlugin == this.Plugin)
                {
                    this.Player.PlayListProvider = null;
                    this.Player.Close();
                }
            }

            if (this.Plugin.PluginHost.PluginTree.CurrentPlugin == this.Plugin &&
                this.PlayListProvider != null)
            {
                if (_isPlaying == false)
                {
                    this.Player.Close();
                }

                if (this.Player.PlayListProvider != this.PlayListProvider)
                {
                    this.Player.PlayListProvider = this.PlayListProvider;
                }

                // With no selection, row 0 is selected in the list and the playlist cursor is set
                // to 0. Otherwise the cursor moves to the selected row's index in the provider.
                if (this.SelectedIndex < 0)
                {
                    this._mdListView.SelectedIndex = 0;
                    this.Player.PlayListProvider.CurrentIndex = 0;
                }
                else
                {
                    int index = PlayListProvider.GetIndexOf(this.SelectedItem as DataRowView);
                    if (this.Player.PlayListProvider.CurrentIndex != index)
                        this.Player.PlayListProvider.CurrentIndex = index;
                }

                PopUpMoviePlayer(PlayListProvider.GetDataView(Player.PlayListProvider.Current));
            }

            THNRLogger.OutputDebugString("[jdoe]<DeviceVideoVM> Player_playUMS(-)");
        }

        /// <summary>
        /// Handles Played from the shared player. The file name is shown for video sources, and
        /// _isPlaying is set for any source. Only while the _loadplugin gate is open does this
        /// plugin start its own play. An empty list makes it clear and stop the player instead;
        /// otherwise the gate closes and Player_playUMS or Player_playMTP runs according to the
        /// connection mode.
        /// </summary>
        private void Player_Played(IMediaPlayControl obj)
        {
            if (obj == null) return;
            if (obj.Source == null)
                return;

            if (this.Plugin.PluginHost == null || this.Plugin.IsDispose == true)
                return;

            EMediaType em = this.Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(obj.Source);
            if ((em & EMediaType.VIDEO) == EMediaType.VIDEO)
            {
                this.Plugin.PluginHost.Player.DisplayMessageMain = System.IO.Path.GetFileName(obj.Source);
            }
            _isPlaying = true;
            if (_loadplugin)
            {
                if (this.VideoList.Count < 1)
                {
                    if (!string.IsNullOrEmpty(this.Player.Source))
                    {
                        this.Player.Source = string.Empty;
                        this.Player.Stop();
                    }
                    return;
                }
                _loadplugin = false;

                if (this.ConMode == ConnectionMode.WIFI_PC_SYNC ||
                    this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
                {
                    Player_playUMS();
                }
                else
                {
                    Player_playMTP();
                }
            }
        }

        /// <summary>
        /// Same gate as Player_Played, for the play button. The zero-size and QCELP checks of the
        /// double-click path are applied to the selected or first row before the gate closes. A
        /// zero-size row leaves the gate open, and the QCELP check reopens it, so the next click
        /// tries again.
        /// </summary>
        private void Player_PlayButtonClicked()
        {
            if (this.Plugin.PluginHost == null || this.Plugin.IsDispose == true)
                return;

            _isPlaying = true;
            if (_loadplugin)
            {
                if (this.VideoList.Count < 1)
                    return;

                DataRowView drv = null;

                if (this.SelectedIndex > -1)
                {
                    drv = this._mdListView.Items.GetItemAt(this.SelectedIndex) as DataRowView;
                }
                else
                {
                    drv = this._mdListView.Items.GetItemAt(0) as DataRowView;
                }

                if (drv == null)
                    return;

                if (drv.Row["FileSize"].ToString() == "0")
                {
                    DeleteFailDialog popup = new DeleteFailDialog();
                    popup.DataContext = new DeleteFailDialogVM(String.Format(Res.MSG_NotSupportedFilePormat2, drv.Row["FileName"].ToString(), this.Plugin.DeviceHelper.DeviceName));

                    EvvinorPopupFrame.Show(Application.Current.MainWindow, popup, Res.MNU_Notice);
                    return;
                }

                if (checkQCPAudioCodec(drv))
                    return;

                _loadplugin = false;

                if (this.ConMode == ConnectionMode.WIFI_PC_SYNC ||
                    this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
                {
                    Player_playUMS();
                }
                else
                {
                    Player_playMTP();
                }
            }
        }

        /// <summary>
        /// Acts only for video owned by this plugin. A Stopped that follows Player_Ended consumes
        /// the _isEnded flag and returns, leaving the gate and the play states as they are. Any
        /// other stop of a playing item reopens the gate, clears _isPlaying and, in copy modes, the
        /// Source; after that, all play states are reset.
        /// </summary>
        private void Player_Stopped(IMediaPlayControl arg1)
        {
            if ((this.Player.MediaType & EMediaType.VIDEO) == EMediaType.VIDEO && this.Player.OwnerPlugin == this.Plugin)
            {
                if (_isPlaying)
                {
                    if (_isEnded)
                    {
                        _isEnded = false;
                        return;
                    }
                    _loadplugin = true;
                    _isPlaying = false;

                    if (this.ConMode != ConnectionMode.WIFI_PC_SYNC && this.ConMode != ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
                    {
                        this.Player.Source = null;
                    }
                }
                ResetPlayState();
            }
        }

        /// <summary>
        /// Subscribed only in the Wi-Fi modes, so _isEnded becomes true only there; Player_Stopped
        /// reads it and clears it.
        /// </summary>
        private void Player_Ended(IMediaPlayControl obj)
        {
            if ((this.Player.MediaType & EMediaType.VIDEO) == EMediaType.VIDEO && this.Player.OwnerPlugin == this.Plugin)
            {
                _isEnded = true;
            }
        }           

        /// <summary>
        /// When this plugin owns the player, this closes it, clears the display and Source, forgets
        /// TempDRForMTP, and then blocks the calling thread for one second. With bDelete, the
        /// player's playlist is set back to this view's provider.
        /// </summary>
        public override void PlayStop(bool bDelete)
        {
            if (this.Player.OwnerPlugin == this.DeviceVideoPlugin)
            {
                this.Plugin.PluginHost.Player.Close();
                this.Plugin.PluginHost.Player.DisplayMessageMain = string.Empty;
                this.Plugin.PluginHost.Player.Source = null;

                this.TempDRForMTP = null;
                Thread.Sleep(1000);
                if (bDelete)
                {
                    this.Player.PlayListProvider = this.PlayListProvider;
                }
            }
        }

        /// <summary>
        /// _loadplugin is a one-shot gate: while it is true, the next Played or play-button event
        /// starts a play of this plugin's selection and clears it. A stop, a failed or cancelled
        /// copy, or a rejected file sets it again. _isPlaying records that a play was started, and
        /// _isEnded carries the Ended event over to the Stopped event that follows it.
        /// </summary>
        private bool _loadplugin = false;        
        private bool _isPlaying;
        private bool _isEnded = false;

        protected override void EventUnregister()
        {
            if (this.ConMode == ConnectionMode.WIFI_PC_SYNC || this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
            {
                this.Player.Played -= Player_Played;
                this.Player.PlayButtonClicked -= Player_PlayButtonClicked;
                this.Player.NextItemPlayed -= NextItemPlayed;               
                this.Player.PrevItemPlayed -= PrevItemPlayed;
                this.Player.Stopped -= Player_Stopped;
                this.Player.Ended -= Player_Ended;
            }
            else
            {
                this.Player.Played -= Player_Played;
                this.Player.PlayButtonClicked -= Player_PlayButtonClicked;
                this.Player.Stopped -= Player_Stopped;
            }
        }

        /// <summary>
        /// Set while an error box or notice is open in the next/previous handlers, so an UNKNOWN
        /// media event that arrives meanwhile returns instead of opening a second box.
        /// </summary>
        private bool popUpFlag = false;

        /// <summary>
        /// Handles the player moving to the previous playlist entry, but only while this plugin is
        /// current and its own playlist is installed. An UNKNOWN media type after the move means
        /// the player could not open the file. For a .swf file the video area is hidden; other
        /// video files are flagged and reported through the device error box, and non-video files
        /// get the not-supported notice. Any exception is swallowed.
        /// </summary>
        private void PrevItemPlayed(IPlayListControl arg1, string arg2)
        {
            try
            {
                if (arg1 == null || arg2 == null)
                    return;

                if (this.Plugin.PluginHost == null || this.Plugin.IsDispose == true)
                    return;

                if (this.Plugin.PluginHost.PluginTree.CurrentPlugin == this.Plugin && 
                    this.Player.PlayListProvider == this.PlayListProvider)
                {
                    if(checkQCPAudioCodec(PlayListProvider.GetDataView(arg2)))
                        return;

                    if (this.Player.MediaType == EMediaType.UNKNOWN)
                    {
                        if (popUpFlag)
                            return;

                        EMediaType em = this.Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(arg2);
                        if ((em & EMediaType.VIDEO) == EMediaType.VIDEO)
                        {
                            DataRowView drv = PlayListProvider.GetDataView(arg2);
                            if (drv != null)
                            {
                                if (Path.GetExtension(arg2).ToLower().Equals(".swf"))
                                {
                                    drv.Row["LinkError"] = true;
                                    this.Plugin.PluginHost.Player.VideoViewVisibility = Visibility.Collapsed;
                                    _loadplugin = true;
                                    return;
                                }     

                                popUpFlag = true;
                                drv.Row["LinkError"] = true;
                                THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> At PrevItemPlayed error occurred : Unknown type!!"));
                                this.Plugin.PluginHost.Player.ResetMediaPlayControl();
                                if (PopUpErrorMsgBox(this.CheckedDeviceName))
                                {
                                    RefreshList();
                                }

                                popUpFlag = false;
                            }
                        }
                        else
                        {
                            popUpFlag = true;
                            NotSupportMessage();
                            _loadplugin = true;
                            popUpFlag = false;
                        }
                    }
                    else
                    {
                        // On success the list selection follows the player's playlist item.
                        this.SelectedItem = PlayListProvider.GetDataView(arg2);
                        if (this.PlayListProvider != null)
                        {
                            this.PopUpMoviePlayer(this.PlayListProvider.GetDataView(arg2));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirror of PrevItemPlayed for the next entry, without the surrounding try/catch.
        /// </summary>
        private void NextItemPlayed(IPlayListControl arg1, string arg2)
        {
            if (arg1 == null || arg2 == null)
                return;

            if (this.Plugin.PluginHost == null || this.Plugin.IsDispose == true)
                return;

            if (this.Plugin.PluginHost.PluginTree.CurrentPlugin == this.Plugin && 
                this.Player.PlayListProvider == this.PlayListProvider)
            {
                if (checkQCPAudioCodec(PlayListProvider.GetDataView(arg2)))
                    return;               

                if (this.Player.MediaType == EMediaType.UNKNOWN)
                {
                    if (popUpFlag)
                        return;

                    EMediaType em = this.Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(arg2);
                    if ((em & EMediaType.VIDEO) == EMediaType.VIDEO)
                    {
                        DataRowView drv = PlayListProvider.GetDataView(arg2);
                        if (drv != null)
                        {
                            if (Path.GetExtension(arg2).ToLower().Equals(".swf"))
                            {
                                drv.Row["LinkError"] = true;
                                this.Plugin.PluginHost.Player.VideoViewVisibility = Visibility.Collapsed;
                                _loadplugin = true;
                                return;
                            }   
                            
                            popUpFlag = true;
                            drv.Row["LinkError"] = true;
                            this.Plugin.PluginHost.Player.ResetMediaPlayControl();
                            THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> At NextItemPlayed error occurred : Unknown type!!"));
                            if (PopUpErrorMsgBox(this.CheckedDeviceName))
                            {
                                RefreshList();
                            }

                            popUpFlag = false;
                        }
                    }
                    else
                    {
                        popUpFlag = true;
                        NotSupportMessage();
                        _loadplugin = true;
                        popUpFlag = false;
                    }
                }
                else
                {
                    this.SelectedItem = PlayListProvider.GetDataView(arg2);
                    if (this.PlayListProvider != null)
                    {
                        this.PopUpMoviePlayer(this.PlayListProvider.GetDataView(arg2));
                    }
                }
            }
        }

        /// <summary>
        /// Empty: Initialization still calls it, but no context menu is built for this view.
        /// </summary>
        public override void InitPluginContextMenu()
        {
        }

        /// <summary>
        /// Transfer callback for the temp copy. When the upload ends without error, it closes the
        /// progress UI and starts the player through VideoPlayOnlyOne. Its return value is
        /// bAbortDownload, which the transfer uses to decide whether to stop. Exceptions are
        /// swallowed and false is returned.
        /// </summary>
        private bool Player_CallBack(CallbackInfo info)
        {
            try
            {
                if (info.Error == CallError.NO_ERROR)
                {
                    // DOWNLOAD_USE_STORAGE_STREAMMING, PROGRESSING and START need no action here
                    // and go straight to the return.
                    if (info.Status != CallStatus.DOWNLOAD_USE_STORAGE_STREAMMING
                        && info.Status != CallStatus.PROGRESSING
                        && info.Status != CallStatus.START)
                    {
                        if (info.Status == CallStatus.UPLOAD_END)
                        {
                            THNRLogger.OutputDebugString("[jdoe]<DeviceVideoVM> At Player Callback upload success");
                            // If the ready-to-play popup has already been closed,
                            // _taskProviderForMTP is null and the finished copy is not played.
                            if (_taskProviderForMTP != null)
                            {
                                this.EndPopupReadyToPlayInfo();

                                this.EndDownloadProvider(string.Empty);

                                this.VideoPlayOnlyOne();
                            }
                        }
                        else if (info.Status == CallStatus.UPLOAD_PROGRESSING)
                        {
                            // info.Current becomes the popup's progress value, and a player still
                            // running the previous file is closed while the new copy arrives.
                            this.ProgressbarforReadyToPlay = Convert.ToInt32(info.Current);

                            if (Player.IsPlaying)
                            {
                                this.Player.Close();
                            }
                        }
                    }

                    return bAbortDownload;
                }
                else if (info.Status != CallStatus.UPLOAD_END)
                {
                    // Errors reported with PROGRESSING status close the popup. Unless the copy was
                    // cancelled, the row is flagged and the error box shown. In either case
                    // _loadplugin is set again, so the next Play click starts a new attempt.
                    if (info.Status == CallStatus.PROGRESSING)
                    {
                        THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM>(Player_CallBack) Status : {0} // Error : {1} // ErrorMsg : {2}",
                            info.Status.ToString(), info.Error.ToString(), info.ErrorMessage));
                        if (_taskProviderForMTP != null)
                        {
                            this.EndPopupReadyToPlayInfo();
                            this.EndDownloadProvider(string.Empty);
                        }
                        _loadplugin = true;
                        if (!this.bAbortDownload)
                        {
                            THNRLogger.OutputDebugString("[jdoe]<DeviceVideoVM>(Player_CallBack) There is an error upload file");
                            // TempDRForMTP was set from a Rows.Find call just before the transfer,
                            // which gives null for a row no longer in the table.
                            if (TempDRForMTP != null)
                                TempDRForMTP["LinkError"] = true;

                            if (this.PopUpErrorMsgBox(this.CheckedDeviceName))
                                this.RefreshList();
                        }
                    }
                    else if (info.Status == CallStatus.CANCELED)
                    {
                        if (_taskProviderForMTP != null)
                        {
                            this.EndDownloadProvider(string.Empty);
                        }
                        _loadplugin = true;
                    }
                }
            }
            catch
            {
                
            }
            return false;
        }

        public override void ReadToPlayInfoCancel_Exec()
        {
            base.ReadToPlayInfoCancel_Exec();
        }

        /// <summary>
        /// Imports a copy of the row into the one-row _dtForMTP table and installs a playlist over
        /// it, so the player's playlist holds only the file being played from the temp copy. Errors
        /// are swallowed, and the previous playlist then stays in place.
        /// </summary>
        private void MTPShowAlbumArt(DataRowView drv)
        {
            try
            {
                if (_dtForMTP == null)
                {
                    _dtForMTP = ItemsTable.Clone();
                }
                _dtForMTP.Clear();
                _dtForMTP.ImportRow(drv.Row);
                this.Player.PlayListProvider = new DeviceVideoPlaylistProvider(_dtForMTP.DefaultView);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Starts playback of the selected row. Wi-Fi modes call it directly, and copy modes reach
        /// it from Player_CallBack once the copy has finished. All play states are reset first.
        /// </summary>
        public void VideoPlayOnlyOne()
        {
            DataRowView drv = null;

            this.ResetPlayState();

            if (this.ConMode == ConnectionMode.WIFI_PC_SYNC || this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
            {
                if (this.Player.PlayListProvider != PlayListProvider)
                {
                    this.Player.PlayListProvider = this.PlayListProvider;
                }

                this.Player.PlayListProvider.CurrentIndex = this.SelectedIndex;
                drv = this._mdListView.Items.GetItemAt(this.SelectedIndex) as DataRowView;
                int index = PlayListProvider.GetIndexOf(drv);

                bool playat = this.Plugin.PluginHost.Player.PlayAt(index, this.Plugin);

                // A failed PlayAt is handled as in PopUpMoviePlayer, and the method returns before
                // the display, the PlayState and the CRM action are updated.
                if (playat == false)
                {
                    drv.Row["LinkError"] = true;
                    if(File.Exists(drv.Row["FilePath"].ToString()) == true)
                    {
                        NotSupportMessage();
                    }
                    else
                    {
                        THNRLogger.OutputDebugString(string.Format("[jdoe]<DeviceVideoVM> Cannot play item because, file[{0}] not exist", drv.Row["FilePath"].ToString()));
                        if (PopUpErrorMsgBox(this.CheckedDeviceName))
                            RefreshList();
                    }                    
                    _loadplugin = true;
                    return;
                }
            }
            else
            {
                if (this.SelectedIndex > -1)
                {
                    drv = this._mdListView.Items.GetItemAt(this.SelectedIndex) as DataRowView;
                }
                else
                {
                    drv = this._mdListView.Items.GetItemAt(0) as DataRowView;
                }

                // Copy modes: the playlist is dropped and Source becomes the temp copy at TempPath
                // plus FileName, the same path VideoPlayWaitThreadFunc cleared before the
                // transfer.
                this.Player.PlayListProvider = null;
                this.Plugin.PluginHost.Player.Source = TempPath + drv.Row["FileName"].ToString();

                try
                {

                    // On MTP, the cached database entry is reused when its FileSize matches the
                    // row's, and a mismatch deletes the entry. Example: row 1048576 with cache
                    // 1048576 copies the cached values; with cache 1000000 the entry is dropped,
                    // and metadata is then read from the temp file and written to both the row and
                    // the database.
                    if (this.ConMode == ConnectionMode.ON_MTP)
                    {
                        DataRow dr = ItemsTable.Rows.Find(new object[] { drv["FilePath"], drv["Position"] });

                        DataRow found_dr = this.GetDataRowFromDB(dr["FilePath"].ToString(), dr["Position"].ToString());

                        bool IsValid = false;
                        if (found_dr != null)
                        {
                            ulong FileSize1 = ulong.Parse(dr["FileSize"].ToString());
                            ulong FileSize2 = ulong.Parse(found_dr["FileSize"].ToString());
                            if (FileSize1 == FileSize2)
                                IsValid = SetDataRowFromDBRow(ref dr, found_dr);
                            else
                                DelDeviceMediaDBItem(dr);
                        }

                        if (!IsValid)
                        {
                            VideoMetadata data = GetVideoMetadata(this.Plugin.PluginHost.Player.Source);
                            if (data != null)
                            {
                                this.SetMetaData(ref dr, data);
                                SetMetaDataToDB(dr, data);
                            }
                        }
                        MTPShowAlbumArt(drv);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    this.Player.Play(this.Plugin);
                    if (Player.RepeatType == RepeatTypeEnum.REPEAT_ONE)
                        Player.RepeatType = RepeatTypeEnum.REPEAT_ALL;
                }                
            }

            this.Plugin.PluginHost.Player.DisplayMessageMain = String.Format("{0}", drv.Row["FileName"].ToString());
            this.SetDataRowValue(drv.Row["FilePath"].ToString(), drv.Row["Position"].ToString(), "PlayState", 0);
            // A play action is reported through CRMManager for each start that reaches this point,
            // in either mode.
            this.Plugin.PluginHost.CRMManager.AddAction(CRM_Category.APP_DETAIL_MEDIA, DVideoAction.VIDEO_PLAY, true);
        }

        /// <summary>
        /// Recomputes totals for the memory held in _type, skipping deleted and detached rows.
        /// INTERNAL, INTERNAL_2, INTERNAL_3 and EXTERNAL_1 keep only rows whose Position is "in",
        /// "in_2", "in_3" or "out_add1"; TOTAL and EXTERNAL_2 have no case and count every row.
        /// Example: INTERNAL with rows at in, in and out_add1, sized 100, 200 and 300, gives a
        /// count of 2 and a size of 300. The message is written only while StatusMessageOwner is
        /// true.
        /// </summary>
        protected override void SetStatusBarInfo()
        {
            if (this.Plugin.PluginHost == null || this.Plugin.IsDispose == true)
                return;

            int itemcount = 0;
            long playtime = 0;
            long filesize = 0;

            foreach (DataRow row in this._itemsTable.Rows)
            {
                if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                {
                    switch (_type)
                    {
                        case EMemoryType.INTERNAL:
                            if (!row["Position"].ToString().Equals("in"))
                                continue;
                            break;
                        case EMemoryType.INTERNAL_2:
                            if (!row["Position"].ToString().Equals("in_2"))
                                continue;
                            break;
                        case EMemoryType.INTERNAL_3:
                            if (!row["Position"].ToString().Equals("in_3"))
                                continue;
                            break;
                        case EMemoryType.EXTERNAL_1:
                            if (!row["Position"].ToString().Equals("out_add1"))
                                continue;
                            break;
                    }

                    filesize += long.Parse(row["FileSize"].ToString() == "" ? "0" : row["FileSize"].ToString());
                    playtime += long.Parse(row["OriPlayTime"].ToString() == "" ? "0" : row["OriPlayTime"].ToString());

                    itemcount++;
                }
            }

            if (this.StatusMessageOwner)
            {
                // Zero rows use the multi text with a count of 0, and one row uses the single
                // text. More rows use the multi text with a count grouped by the current culture,
                // for example 1234 shown as 1,234 under en-US. The play length is left out when
                // its total is 0.
                if (itemcount == 0)
                {
                    this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo_Multi, itemcount.ToString());
                    return;
                }
                else if (itemcount == 1)
                {
                    if (playtime == 0)
                    {
                        this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo + ", {0}", this.Plugin.PluginHost.MetadataManager.GetFileSizeString(filesize));
                        return;
                    }
                    else
                    {
                        this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo + ", {0}, {1}", this.Plugin.PluginHost.MetadataManager.GetPlayLengthString(playtime), this.Plugin.PluginHost.MetadataManager.GetFileSizeString(filesize));
                        return;
                    }
                }
                else
                {
                    string itemCount = String.Format("{0:N0}", itemcount);
                    if (playtime == 0)
                    {
                        this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo_Multi, itemCount) + String.Format(", {0}", this.Plugin.PluginHost.MetadataManager.GetFileSizeString(filesize));
                        return;
                    }
                    else
                    {
                        this.StatusBarMessage = String.Format(Res.MSG_ContentsInfo_Multi, itemCount) + String.Format(", {0}, {1}", this.Plugin.PluginHost.MetadataManager.GetPlayLengthString(playtime), this.Plugin.PluginHost.MetadataManager.GetFileSizeString(filesize));
                        return;
                    }
                }
            }
        }

        public ConnectionMode getConMode()
        {
            return ConMode;
        }

        private void NotSupportMessage()
        {
            EvvinorMessageBox.Show(Res.MSG_PlayOnlyDevice, Res.MNU_Notice);
        }
        
        /// <summary>
        /// Scripted play check. It fails at once when the player is already playing, the plugin is
        /// disposed or the table is empty, and otherwise plays the table's first row. In copy modes
        /// the file is first transferred to TempPath, and this thread blocks on BATWaitHandle until
        /// BATPlayerCallback signals. DRM files are refused, and Play is marshalled with
        /// Dispatcher.Invoke.
        /// </summary>
        public void BATVideoPlay()
        {
            BATStringBuilder = new StringBuilder();
            BATStringBuilder.Append("\nVideo Play\n");

            if (this.Player.IsPlaying)
            {
                BATStringBuilder.Append("The player is already playing.\n");
                EndTest(Interface.Framework.BATErrorCode.VIDEO_FORMAT_NOT_SUPPORT, BATStringBuilder.ToString());
                return;
            }
            if (this.Plugin.IsDispose)
            {
                BATStringBuilder.Append("Not connect devices.\n");
                EndTest(Interface.Framework.BATErrorCode.DEVICE_CONNECTION_ERROR, BATStringBuilder.ToString());
                return;
            }
            if (this._itemsTable.Rows.Count == 0)
            {
                BATStringBuilder.Append("There are no Music Items.\n");
                EndTest(Interface.Framework.BATErrorCode.NO_CONTENTS, BATStringBuilder.ToString());
                return;
            }

            DataRow dr = this._itemsTable.Rows[0];
            string filepath = dr["FilePath"].ToString();
            // A DataRow, not a DataRowView, is given to base.SelectedItem, so this class's
            // SelectedItem override, which acts only on a DataRowView, is bypassed.
            base.SelectedItem = dr;

            if (this.ConMode != ConnectionMode.WIFI_PC_SYNC && this.ConMode != ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
            {
                this.BATIsTransferFailOrCancel = false;
                // This path takes the file name from FilePath, while the normal play path uses the
                // FileName column.
                string destination = TempPath + Path.GetFileName(dr["FilePath"].ToString());
                this.DeviceVideoPlugin.DeviceHelper.TransferToPC(GetConnectionInfo(dr["Position"].ToString()), new string[] { dr["FilePath"].ToString() ,}, ulong.Parse(dr["FileSize"].ToString() == "" ? "0" : dr["FileSize"].ToString()), TempPath, BATPlayerCallback, false, true);
                // Blocks until BATPlayerCallback calls Set. An error reported with a status other
                // than UPLOAD_END or CANCELED sets the failure flag without releasing this wait.
                this.BATWaitHandle.WaitOne();

                if(this.BATIsTransferFailOrCancel)
                {
                    this.BATStringBuilder.Append("Transfer Fail.\n");
                    this.EndTest(Interface.Framework.BATErrorCode.FILE_TRANSFER_ERROR, this.BATStringBuilder.ToString());
                    this.BATIsTransferFailOrCancel = false;
                    return;
                }
                else
                {
                    filepath = destination;
                }
            }

            if (!File.Exists(filepath))
            {
                this.BATStringBuilder.Append("File - ");
                this.BATStringBuilder.Append(filepath);
                this.BATStringBuilder.Append(" does not exist.\n");
                EndTest(Interface.Framework.BATErrorCode.FILE_NOT_FOUND, this.BATStringBuilder.ToString());
                return;
            }

            IDRMManager drmmanager = this.Plugin.PluginHost.DRMManager.GetDRMManager();
            eDRMType drmType = (eDRMType)drmmanager.GetDRMType(filepath);
            // Any DRM type other than none or GENERAL_DRM_ERROR_UNKNOWN ends the test with
            // FILE_DRM.
            if (drmType != eDRMType.DRM_TYPE_NONE && drmType != eDRMType.GENERAL_DRM_ERROR_UNKNOWN)
            {
                this.BATStringBuilder.Append("File - ");
                this.BATStringBuilder.Append(filepath);
                this.BATStringBuilder.Append(" is DRM file.\n");
                EndTest(Interface.Framework.BATErrorCode.FILE_DRM, this.BATStringBuilder.ToString());
                return;
            }

            this.Player.Source = filepath;
            this.Player.DisplayMessageMain = dr["FileName"].ToString();
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.Player.Play(this.DeviceVideoPlugin);
            }));            

            this.BATStringBuilder.Append("Player is played.\n");
            EndTest(Interface.Framework.BATErrorCode.NONE, this.BATStringBuilder.ToString());
        }

        /// <summary>
        /// Transfer callback for BATVideoPlay. Without an error it releases the waiter on
        /// UPLOAD_END and returns bAbortDownload. With any error it releases the waiter on
        /// UPLOAD_END or CANCELED, marks the transfer as failed and returns false.
        /// </summary>
        public bool BATPlayerCallback(CallbackInfo info)
        {
            switch(info.Error)
            {
                case CallError.NO_ERROR:
                    if(info.Status != CallStatus.DOWNLOAD_USE_STORAGE_STREAMMING 
                        && info.Status != CallStatus.PROGRESSING
                        && info.Status != CallStatus.START)
                    {
                        if (info.Status == CallStatus.UPLOAD_END)
                        {
                            this.BATWaitHandle.Set();
                        }
                    }
                    return bAbortDownload;
                default:
                    if (info.Status == CallStatus.UPLOAD_END)
                        this.BATWaitHandle.Set();
                    else if (info.Status == CallStatus.CANCELED)
                        this.BATWaitHandle.Set();

                    this.BATIsTransferFailOrCancel = true;
                    return false;
            }
        }

        /// <summary>
        /// Scripted stop check that fails when the plugin is disposed or nothing is playing. The
        /// stop runs on the UI thread, which is held for one second after CloseHandle and for
        /// another second inside PlayStop when this plugin owns the player.
        /// </summary>
        public void BATVideoStop()
        {
            BATStringBuilder = new StringBuilder();
            BATStringBuilder.Append("\nVideo Stop\n");

            if (this.Plugin.IsDispose)
            {
                BATStringBuilder.Append("Not connect devices.\n");
                EndTest(Interface.Framework.BATErrorCode.DEVICE_CONNECTION_ERROR, BATStringBuilder.ToString());
                return;
            }

            if (!this.Player.IsPlaying)
            {
                BATStringBuilder.Append("The player is not playing.\n");
                EndTest(Interface.Framework.BATErrorCode.VIDEO_NOT_PLAYING, BATStringBuilder.ToString());
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //스레드내에서 로직처리가 되고 있을수 있으므로, delay를 주어 나름의 시간변수를 갖도록 적용했습니다.
                this.Plugin.PluginHost.Player.CloseHandle();
                Thread.Sleep(1000);
                this.PlayStop(true);
                this.Player.Source = string.Empty;
            }));            

            this.BATStringBuilder.Append("Player is stopped.\n");
            EndTest(Interface.Framework.BATErrorCode.NONE, this.BATStringBuilder.ToString());
        }
        
        /// <summary>
        /// Returns null when the folder does not exist. Otherwise it returns the files in the
        /// folder's top level whose media type includes the VIDEO flag; a folder with no videos
        /// gives an empty array.
        /// </summary>
        public override string[] GetFilesFromDirectory(string directory)
        {
            string[] files = null;

            if (Directory.Exists(directory))
                files = Directory.GetFiles(directory);
            else
                return null;

            List<string> videoFiles = new List<string>();
            EMediaType type = EMediaType.UNKNOWN;

            foreach (string file in files)
            {
                type = this.Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(file);
                if ((type & EMediaType.VIDEO) == EMediaType.VIDEO)
                    videoFiles.Add(file);
            }
            return videoFiles.ToArray();
        }

        #endregion
        #endregion
        /// <summary>
        /// Only updates the memory the view reports; _type and the table are left unchanged.
        /// </summary>
        protected override void SetMemoryType(EMemoryType type)
        {
            this.UseViewEMemoryType = type;
        }

        /// <summary>
        /// RowChanged is unhooked first; a new delegate for the same method and target compares
        /// equal, so the removal works. Then the ready-to-play popup is closed, any wait thread
        /// aborted and the device disconnected, all before the base class disposes. The fields are
        /// nulled afterwards, so any later read of a lazy property creates a new object.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            _itemsTable.RowChanged -= new DataRowChangeEventHandler(ItemsTable_RowChanged);

            if (_taskProviderForMTP != null)
                this.EndPopupReadyToPlayInfo();
            if (_waitReleaseVideoHandleThread != null)
            {
                _waitReleaseVideoHandleThread.Abort();
                _waitReleaseVideoHandleThread = null;
            }
            DeviceDisconnected();

            base.Dispose(isDisposing);

            DeviceVideoPlugin = null;
            DeviceVV = null;
            _playListProvider = null;
            _dtForMTP = null;
            _wholeMemoryCheckCommand = null;
            _LoadGridViewCommand = null;
            _DoubleClickPlayCommand = null;
        }

        #region for view menu
        public override void ListViewCheckedCommand_Execute(object sender)
        {
            VideoViewType = ViewType.GRID;
        }

        public override void ThumnailViewCheckedCommand_Execute(object sender)
        {
            this.VideoViewType = ViewType.THUMBNAIL;
        }
        #endregion

        private RelayCommand _GroupingViewCheckedCommand;
        public ICommand GroupingViewCheckedCommand
        {
            get
            {
                if (_GroupingViewCheckedCommand == null)
                {
                    _GroupingViewCheckedCommand = new RelayCommand(GroupingViewCheckedCommand_Execute, (canexecute) =>
                    {
                        return true;
                    });
                }

                return _GroupingViewCheckedCommand;
            }
        }

        /// <summary>
        /// Maps the grouping name sent by the menu to VideoGroupingKind; any other string selects
        /// None, and a non-string sender changes nothing. Each assignment goes through
        /// GroupingType, so the choice is saved and the sort direction reloaded.
        /// </summary>
        public void GroupingViewCheckedCommand_Execute(object sender)
        {
            string groupingitem = sender as string;

            if (groupingitem != null)
            {
                if (groupingitem.Equals("Day"))
                    this.GroupingType = VideoGroupingKind.Day;
                else if (groupingitem.Equals("Month"))
                    this.GroupingType = VideoGroupingKind.Month;
                else if (groupingitem.Equals("Year"))
                    this.GroupingType = VideoGroupingKind.Year;
                else if (groupingitem.Equals("Tag"))
                    this.GroupingType = VideoGroupingKind.Tag;
                else if (groupingitem.Equals("Folder"))
                    this.GroupingType = VideoGroupingKind.Folder;

                else
                    this.GroupingType = VideoGroupingKind.None;
            }
        }

        /// <summary>
        /// Ascending is stored as false. Day, Month and Year share VideoDayThumbnailSortKind, while
        /// Tag, Folder and None use VideoOtherThumbnailSortKind. The setting is saved only in
        /// thumbnail view, but SortType changes in either view.
        /// </summary>
        public override void ThumbnailIncreaseSort_Executed()
        {
            if (this.VideoViewType == ViewType.THUMBNAIL)
            {
                if (this.GroupingType == VideoGroupingKind.Day || this.GroupingType == VideoGroupingKind.Month || this.GroupingType == VideoGroupingKind.Year)
                {
                    Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoDayThumbnailSortKind = false;
                }
                else
                {
                    Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoOtherThumbnailSortKind = false;
                }

                Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.Save();
            }

            this.SortType = System.ComponentModel.ListSortDirection.Ascending;
        }

        /// <summary>
        /// Mirror of the ascending command, which stores true for descending.
        /// </summary>
        public override void ThumbnailDecreaseSort_Executed()
        {
            if (this.VideoViewType == ViewType.THUMBNAIL)
            {
                if (this.GroupingType == VideoGroupingKind.Day || this.GroupingType == VideoGroupingKind.Month || this.GroupingType == VideoGroupingKind.Year)
                {
                    Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoDayThumbnailSortKind = true;
                }
                else
                {
                    Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoOtherThumbnailSortKind = true;
                }

                Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.Save();
            }

            this.SortType = System.ComponentModel.ListSortDirection.Descending;
        }

        /// <summary>
        /// Whenever tab is changed, this method have to be called.
        /// To know if sort order is descending, this method gets old ascending/descending value 
        /// from Setting object.
        /// </summary>
        private void GetSortType()
        {
            // Outside thumbnail view, SortType is left as it is.
            if (this.VideoViewType == ViewType.THUMBNAIL)
            {
                if (this.GroupingType == VideoGroupingKind.Day || this.GroupingType == VideoGroupingKind.Month || this.GroupingType == VideoGroupingKind.Year)
                {
                    if (!Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoDayThumbnailSortKind)
                    {
                        this.SortType = System.ComponentModel.ListSortDirection.Ascending;
                    }
                    else
                    {
                        this.SortType = System.ComponentModel.ListSortDirection.Descending;
                    }
                }
                else
                {
                    if (!Evvinor.Plugin.DeviceVideo.Properties.Settings.Default.VideoOtherThumbnailSortKind)
                    {
                        this.SortType = System.ComponentModel.ListSortDirection.Ascending;
                    }
                    else
                    {
                        this.SortType = System.ComponentModel.ListSortDirection.Descending;
                    }
                }
            }
        }

        private RelayCommand _ShowVideoPopupCommand;
        public ICommand ShowVideoPopupCommand
        {
            get
            {
                if (_ShowVideoPopupCommand == null)
                {
                    _ShowVideoPopupCommand = new RelayCommand(ShowVideoPopupCommand_Execute, (canexecute) =>
                    {
                        return true;
                    });
                }

                return _ShowVideoPopupCommand;
            }
        }


        /// <summary>
        /// Play click on a thumbnail's toggle button, whose DataContext is the row. The row is
        /// selected and then goes through the double-click flow, with one difference: in copy
        /// modes, a row with PlayState 0 calls Play without checking whether the player is already
        /// playing.
        /// </summary>
        public void ShowVideoPopupCommand_Execute(object sender)
        {
            if (sender is MouseButtonEventArgs)
            {
                MouseButtonEventArgs me = sender as MouseButtonEventArgs;
                ImageToggleButton imagetoggle = me.Source as ImageToggleButton;
                if (imagetoggle != null)
                {
                    DataRowView drv = imagetoggle.DataContext as DataRowView;
                    if (drv != null && drv.Row != null && drv.Row.RowState != DataRowState.Detached && drv.Row.RowState != DataRowState.Deleted)
                    {
                        SelectedItem = drv;
                        if (Int32.Parse(drv.Row["PlayState"].ToString()) == 0)
                        {
                            if (this.ConMode == ConnectionMode.WIFI_PC_SYNC || this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
                            {
                                if (this.Player.PlayListProvider.Current == drv.Row["FilePath"].ToString())
                                {
                                    this.Player.Play();

                                    return;
                                }
                            }
                            else
                            {
                                this.Player.Play();
                                return;
                            }
                        }

                        if (drv.Row["FileSize"].ToString() == "0")
                        {
                            DeleteFailDialog popup = new DeleteFailDialog();
                            popup.DataContext = new DeleteFailDialogVM(String.Format(Res.MSG_NotSupportedFilePormat2, drv.Row["FileName"].ToString(), this.Plugin.DeviceHelper.DeviceName));

                            EvvinorPopupFrame.Show(Application.Current.MainWindow, popup, Res.MNU_Notice);
                            return;
                        }

                        if (checkQCPAudioCodec(drv))
                            return;
                        else
                        {
                            if (this.ConMode == ConnectionMode.WIFI_PC_SYNC || this.ConMode == ConnectionMode.WIFI_SCREEN_MIRRORING_SYNC)
                            {
                                _isPlaying = true;
                                _loadplugin = false;

                                this.VideoPlayOnlyOne();
                            }
                            else
                            {
                                if (Path.GetExtension(drv.Row["FileName"].ToString()).ToLower().Equals(".swf"))
                                {
                                    drv.Row["LinkError"] = true;
                                    NotSupportMessage();
                                    return;
                                }	
                                _isPlaying = true;
                                _loadplugin = false;

                                this.TitleAsAMediaType = Res.MSG_VideoPlayPrepare;
                                this.SetDownloadProvider(Res.MSG_VideoPlayPrepare);

                                this.TempDRForMTP = MusicTable.Rows.Find(new object[] { drv.Row["FilePath"].ToString(), drv.Row["Position"].ToString() });

                                PlayVideoFileWithWait(drv);
                            }
                        }
                    }

                }
            }
        }
    }
}
