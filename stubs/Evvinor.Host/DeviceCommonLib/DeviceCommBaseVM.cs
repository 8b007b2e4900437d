// Stand-in for the host program's device common library: the base view model of a device contents
// page. It lists the phone into the items table, keeps the metadata store, reaches the host's
// status bar and main menu, and carries the commands that the page and the host's menu run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Evvinor.Interface;
using Evvinor.Interface.Device;
using Evvinor.Interface.Framework;
using Evvinor.Interface.Multimedia;
using Evvinor.Interface.Multimedia.Metadata;
using Evvinor.MVVM;
using Evvinor.UI.Controls;

namespace Evvinor.Plugin.DeviceCommonLib
{
    public enum EMemoryType
    {
        TOTAL,
        INTERNAL,
        INTERNAL_2,
        INTERNAL_3,
        EXTERNAL_1,
        EXTERNAL_2
    }

    public static class Util
    {
        public static string GetFileSize(long size)
        {
            if (size >= 1024L * 1024 * 1024)
                return string.Format("{0:0.##} GB", size / (1024.0 * 1024 * 1024));
            if (size >= 1024 * 1024)
                return string.Format("{0:0.##} MB", size / (1024.0 * 1024));
            if (size >= 1024)
                return string.Format("{0:0.##} KB", size / 1024.0);
            return string.Format("{0} B", size);
        }
    }

    public abstract partial class DeviceCommBaseVM : ViewModelBase, IDisposable
    {
        /// <summary>
        /// The memory areas of a device by Position: internal 1-3, then the SD card.
        /// </summary>
        private static readonly string[] Positions = { "in", "in_2", "in_3", "out_add1" };
        private static readonly string[] MetadataColumns = { "PlayLength", "OriPlayTime", "Width", "Height", "FileWidth", "VideoThumbnail", "ShootingDate", "DatePictured" };

        protected DataTable _itemsTable;
        private readonly DataTable _mediaDB;
        private readonly string _mediaDBPath;
        private readonly Dispatcher _dispatcher;
        private readonly IList _noSelection = new ArrayList();
        private Dictionary<string, VideoMetadata> _listedMetadata = new Dictionary<string, VideoMetadata>();
        private EMemoryType _shownMemoryType = EMemoryType.TOTAL;
        private MultiDragListView _listView;

        protected DeviceCommBaseVM(DevicePluginBase plugin, EContentsType contentsType)
        {
            Plugin = plugin;
            ContentsType = contentsType;
            _dispatcher = Dispatcher.CurrentDispatcher;
            _itemsTable = CreateTable("Items", MakeDataColumns);

            List<string> dbColumns = new List<string> { "FilePath", "Position", "FileSize" };
            dbColumns.AddRange(MetadataColumns);
            _mediaDB = CreateTable("MediaDB", dbColumns);
            _mediaDBPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evvinor", "DeviceMediaDB.xml");
            LoadMediaDB();

            TempFolderPath = Path.Combine(Path.GetTempPath(), "Evvinor", "DevicePlay") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(TempFolderPath);
            BATStringBuilder = new StringBuilder();
        }

        protected abstract string[] MakeDataColumns { get; }

        #region Items

        public DevicePluginBase Plugin { get; private set; }
        public EContentsType ContentsType { get; private set; }
        public ManagerType Type { get; set; }
        public string TempFolderPath { get; private set; }
        public bool IsListed { get; set; }
        public bool IsItemsAdded { get; set; }

        public DataTable ItemsTable { get { return _itemsTable; } }
        public DataTable MusicTable { get { return _itemsTable; } }
        public DataView VideoList { get { return _itemsTable.DefaultView; } }

        private static Type ColumnType(string column)
        {
            switch (column)
            {
                case "FileSize":
                case "OriPlayTime":
                    return typeof(long);
                case "Width":
                case "Height":
                case "PlayState":
                    return typeof(int);
                case "LinkError":
                case "IsListing":
                    return typeof(bool);
                case "CreateDate":
                case "ModifyDate":
                case "ShootingDate":
                case "DatePictured":
                    return typeof(DateTime);
                default:
                    return typeof(string);
            }
        }

        private static DataTable CreateTable(string name, IEnumerable<string> columns)
        {
            DataTable table = new DataTable(name);
            foreach (string column in columns)
                table.Columns.Add(column, ColumnType(column));
            table.PrimaryKey = new[] { table.Columns["FilePath"], table.Columns["Position"] };
            return table;
        }

        private static string PositionOf(EMemoryType type)
        {
            switch (type)
            {
                case EMemoryType.INTERNAL:
                    return "in";
                case EMemoryType.INTERNAL_2:
                    return "in_2";
                case EMemoryType.INTERNAL_3:
                    return "in_3";
                case EMemoryType.EXTERNAL_1:
                    return "out_add1";
                default:
                    return null;
            }
        }

        private bool IsContentsFile(string path)
        {
            return (Plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(path) & EMediaType.VIDEO) == EMediaType.VIDEO;
        }

        /// <summary>
        /// Lists the device on a worker thread and fills the table on this thread. A new listing
        /// (bRefresh false) shows all memory areas again; a refresh keeps the shown area.
        /// </summary>
        public void DataLoading(bool bRefresh)
        {
            ShowLoadingAnimation = true;
            Task.Factory.StartNew(() => ReadDevice()).ContinueWith(task =>
            {
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    if (task.IsFaulted)
                    {
                        Trace.WriteLine("Listing failed: " + task.Exception.InnerException.Message);
                        ShowLoadingAnimation = false;
                        return;
                    }
                    FillItems(task.Result, bRefresh);
                }));
            });
        }

        /// <summary>
        /// Lists the device again and waits until the table holds the result; for callers off the
        /// page's thread.
        /// </summary>
        private void ListAndWait()
        {
            Tuple<DataTable, Dictionary<string, VideoMetadata>> listing = ReadDevice();
            _dispatcher.Invoke(new Action(() => FillItems(listing, true)));
        }

        private static string Key(object filePath, object position)
        {
            return filePath + "|" + position;
        }

        /// <summary>
        /// Rows for every video of each memory area, with the stored metadata where the file size
        /// still matches and the metadata manager's otherwise.
        /// </summary>
        private Tuple<DataTable, Dictionary<string, VideoMetadata>> ReadDevice()
        {
            DataTable rows = _itemsTable.Clone();
            Dictionary<string, VideoMetadata> read = new Dictionary<string, VideoMetadata>();
            IDeviceHelper device = Plugin.DeviceHelper;
            if (device == null)
                return Tuple.Create(rows, read);

            foreach (string position in Positions)
            {
                IDeviceInfo area = device.GetDeviceInfo(position);
                if (area == null)
                    continue;

                foreach (string path in device.GetFiles(area))
                {
                    if (!IsContentsFile(path))
                        continue;

                    FileInfo file = new FileInfo(path);
                    DataRow row = rows.NewRow();
                    row["FileName"] = file.Name;
                    row["FilePath"] = path;
                    row["Position"] = position;
                    row["FileSize"] = file.Length;
                    row["CreateDate"] = file.CreationTime;
                    row["ModifyDate"] = file.LastWriteTime;
                    row["DatePictured"] = file.LastWriteTime;
                    row["PlayState"] = 2;
                    row["LinkError"] = false;
                    row["IsListing"] = false;

                    DataRow stored = GetDataRowFromDB(path, position);
                    if (stored == null || !stored["FileSize"].Equals(file.Length) || !SetDataRowFromDBRow(ref row, stored))
                    {
                        VideoMetadata metadata = GetVideoMetadata(path);
                        if (metadata != null)
                        {
                            SetMetaData(ref row, metadata);
                            read[Key(path, position)] = metadata;
                        }
                    }
                    rows.Rows.Add(row);
                }
            }
            return Tuple.Create(rows, read);
        }

        private void FillItems(Tuple<DataTable, Dictionary<string, VideoMetadata>> listing, bool bRefresh)
        {
            _itemsTable.Clear();
            foreach (DataRow row in listing.Item1.Rows)
                _itemsTable.Rows.Add(row.ItemArray);
            _itemsTable.AcceptChanges();
            _listedMetadata = listing.Item2;
            IsItemsAdded = _itemsTable.Rows.Count > 0;

            if (!bRefresh)
            {
                ReflashData_MemType(EMemoryType.TOTAL);
                SetMemoryType(EMemoryType.TOTAL);
            }
            SetContentsInfo();
            UIUpdate = true;

            if (Plugin.PluginHost != null)
                Plugin.PluginHost.ListingCompleted(Plugin);
        }

        public void RefreshList()
        {
            DataLoading(true);
        }

        public void InitListFlag()
        {
            IsItemsAdded = false;
        }

        /// <summary>
        /// Shows one memory area (TOTAL and EXTERNAL_2 show all) by filtering the table's default
        /// view; the table itself keeps every row.
        /// </summary>
        public DataTable ReflashData_MemType(EMemoryType type)
        {
            _shownMemoryType = type;
            string position = PositionOf(type);
            _itemsTable.DefaultView.RowFilter = position == null ? string.Empty : string.Format("Position = '{0}'", position);
            if (position != null && Plugin.DeviceHelper != null)
                DevInfo_Current = Plugin.DeviceHelper.GetDeviceInfo(position) ?? DevInfo_Internal;
            return _itemsTable;
        }

        public abstract void ReflashData();
        protected abstract void SetMemoryType(EMemoryType type);

        #endregion

        #region Metadata

        /// <summary>
        /// Reads what the metadata manager knows of a file, its picture included; null when it
        /// cannot.
        /// </summary>
        public VideoMetadata GetVideoMetadata(string path)
        {
            VideoMetadata metadata;
            if (Plugin.PluginHost != null && Plugin.PluginHost.MetadataManager.GetVideoMetadata(path, out metadata, true))
                return metadata;
            return null;
        }

        public void SetMetaData(ref DataRow row, VideoMetadata metadata)
        {
            row["PlayLength"] = Plugin.PluginHost.MetadataManager.GetPlayLengthString(metadata.Duration);
            row["OriPlayTime"] = metadata.Duration;
            row["Width"] = metadata.Width;
            row["Height"] = metadata.Height;
            row["FileWidth"] = metadata.Width > 0 ? string.Format("{0} X {1}", metadata.Width, metadata.Height) : string.Empty;
            if (!string.IsNullOrEmpty(metadata.ThumbnailPath))
                row["VideoThumbnail"] = metadata.ThumbnailPath;
            if (metadata.DateTaken != DateTime.MinValue)
            {
                row["ShootingDate"] = metadata.DateTaken;
                row["DatePictured"] = metadata.DateTaken;
            }
        }

        /// <summary>
        /// Fills a metadata-store entry for this file for the next listing, in place of any old one.
        /// </summary>
        public void SetMetaDataToDB(DataRow row, VideoMetadata metadata)
        {
            lock (_mediaDB)
            {
                DataRow stored = _mediaDB.Rows.Find(new object[] { row["FilePath"], row["Position"] });
                if (stored == null)
                {
                    stored = _mediaDB.NewRow();
                    stored["FilePath"] = row["FilePath"];
                    stored["Position"] = row["Position"];
                    _mediaDB.Rows.Add(stored);
                }
                stored["FileSize"] = metadata.FileSize;
                foreach (string column in MetadataColumns)
                    stored[column] = row[column];
            }
        }

        public DataRow GetDataRowFromDB(string filePath, string position)
        {
            lock (_mediaDB)
            {
                return _mediaDB.Rows.Find(new object[] { filePath, position });
            }
        }

        /// <summary>
        /// Copies a stored entry's metadata into the row; false when the entry holds none.
        /// </summary>
        public bool SetDataRowFromDBRow(ref DataRow row, DataRow stored)
        {
            lock (_mediaDB)
            {
                if (stored["OriPlayTime"] == DBNull.Value)
                    return false;
                foreach (string column in MetadataColumns)
                    row[column] = stored[column];
                return true;
            }
        }

        public void DelDeviceMediaDBItem(DataRow row)
        {
            lock (_mediaDB)
            {
                DataRow stored = _mediaDB.Rows.Find(new object[] { row["FilePath"], row["Position"] });
                if (stored != null)
                    _mediaDB.Rows.Remove(stored);
            }
        }

        /// <summary>
        /// Stores the metadata read while listing, reads it for rows that still have none, and
        /// saves the store.
        /// </summary>
        public void GetMetaData()
        {
            Dictionary<string, VideoMetadata> listed = _listedMetadata;
            _listedMetadata = new Dictionary<string, VideoMetadata>();

            foreach (DataRow item in _itemsTable.Rows)
            {
                DataRow row = item;
                VideoMetadata metadata;
                if (!listed.TryGetValue(Key(row["FilePath"], row["Position"]), out metadata))
                {
                    if (row["OriPlayTime"] != DBNull.Value)
                        continue;
                    metadata = GetVideoMetadata(row["FilePath"].ToString());
                    if (metadata == null)
                        continue;
                    SetMetaData(ref row, metadata);
                }
                SetMetaDataToDB(row, metadata);
            }
            SaveMediaDB();
            SetContentsInfo();
        }

        private void LoadMediaDB()
        {
            if (!File.Exists(_mediaDBPath))
                return;
            try
            {
                _mediaDB.ReadXml(_mediaDBPath);
            }
            catch (Exception e)
            {
                Trace.WriteLine("The metadata store could not be read: " + e.Message);
                _mediaDB.Clear();
            }
        }

        private void SaveMediaDB()
        {
            lock (_mediaDB)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_mediaDBPath));
                    _mediaDB.WriteXml(_mediaDBPath, XmlWriteMode.WriteSchema);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("The metadata store could not be saved: " + e.Message);
                }
            }
        }

        #endregion

        #region Connection

        public ConnectionMode ConMode { get; private set; }
        public string CheckedDeviceName { get; private set; }
        public IDeviceInfo DevInfo_Internal { get; private set; }
        public IDeviceInfo DevInfo_Current { get; private set; }
        public bool IsExistInternalMemory { get; private set; }
        public bool IsExistInternalMemory_2 { get; private set; }
        public bool IsExistInternalMemory_3 { get; private set; }
        public bool IsExistExternalMemory { get; private set; }

        /// <summary>
        /// Reads the device's mode, name and memory areas, then lets the page follow the mode.
        /// </summary>
        public void InitConnectionInfo()
        {
            IDeviceHelper device = Plugin.DeviceHelper;
            if (device != null)
            {
                ConMode = device.ConnectionMode;
                CheckedDeviceName = device.DeviceName;
                IsExistInternalMemory = device.GetDeviceInfo("in") != null;
                IsExistInternalMemory_2 = device.GetDeviceInfo("in_2") != null;
                IsExistInternalMemory_3 = device.GetDeviceInfo("in_3") != null;
                IsExistExternalMemory = device.GetDeviceInfo("out_add1") != null;
                DevInfo_Internal = null;
                foreach (string position in Positions)
                {
                    DevInfo_Internal = device.GetDeviceInfo(position);
                    if (DevInfo_Internal != null)
                        break;
                }
                DevInfo_Current = DevInfo_Internal;
            }
            OnPropertyChanged("IsExistInternalMemory");
            OnPropertyChanged("IsExistInternalMemory_2");
            OnPropertyChanged("IsExistInternalMemory_3");
            OnPropertyChanged("IsExistExternalMemory");
            ViewChangeByConnectionMode();
        }

        public IDeviceConnectionInfo GetConnectionInfo(string position)
        {
            return Plugin.DeviceHelper == null ? null : Plugin.DeviceHelper.GetDeviceInfo(position);
        }

        public abstract void ViewChangeByConnectionMode();

        /// <summary>
        /// The device went away: the player lets go of this page and the list must be read again.
        /// </summary>
        public void DeviceDisconnected()
        {
            EventUnregister();
            PlayStop(false);
            IsListed = false;
            IsItemsAdded = false;
        }

        #endregion

        #region View state

        private bool _showLoadingAnimation;
        public bool ShowLoadingAnimation
        {
            get { return _showLoadingAnimation; }
            set { _showLoadingAnimation = value; OnPropertyChanged("ShowLoadingAnimation"); }
        }

        private bool _isThumbnailViewSelected;
        public bool IsThumbnailViewSelected
        {
            get { return _isThumbnailViewSelected; }
            set { _isThumbnailViewSelected = value; OnPropertyChanged("IsThumbnailViewSelected"); }
        }

        private bool _uiUpdate;
        public bool UIUpdate
        {
            get { return _uiUpdate; }
            set { _uiUpdate = value; OnPropertyChanged("UIUpdate"); }
        }

        private ListSortDirection _sortType = ListSortDirection.Ascending;
        public ListSortDirection SortType
        {
            get { return _sortType; }
            set { _sortType = value; OnPropertyChanged("SortType"); }
        }

        /// <summary>
        /// The page's list control. Each change of its selection refreshes the contents info.
        /// </summary>
        protected MultiDragListView _mdListView
        {
            get { return _listView; }
            set
            {
                if (_listView != null)
                    _listView.SelectionChanged -= ListView_SelectionChanged;
                _listView = value;
                if (_listView != null)
                    _listView.SelectionChanged += ListView_SelectionChanged;
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == _listView)
                SetContentsInfo();
        }

        public IList SelectedItems
        {
            get { return _listView != null ? _listView.SelectedItems : _noSelection; }
        }

        private object _selectedItem;
        public virtual object SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; OnPropertyChanged("SelectedItem"); }
        }

        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; OnPropertyChanged("SelectedIndex"); }
        }

        public abstract void SetContentsInfo();
        protected abstract void SetStatusBarInfo();

        #endregion

        #region Host status bar and main menu

        /// <summary>
        /// True while this page is the one on screen; only then does its text reach the host's
        /// status bar.
        /// </summary>
        public bool StatusMessageOwner { get; set; }

        private string _statusBarMessage;
        public string StatusBarMessage
        {
            get { return _statusBarMessage; }
            set
            {
                _statusBarMessage = value;
                OnPropertyChanged("StatusBarMessage");
                if (StatusMessageOwner && Plugin.PluginHost != null)
                    Plugin.PluginHost.SetStatusBarMessage(value);
            }
        }

        private List<KeyValuePair<string, ICommand>> _mainMenu;

        /// <summary>
        /// Hands the page's view, sort and properties commands to the host's main menu; the first
        /// call makes them.
        /// </summary>
        public void SetMainMenuCommand(bool bFirst)
        {
            if (bFirst || _mainMenu == null)
            {
                _mainMenu = new List<KeyValuePair<string, ICommand>>
                {
                    new KeyValuePair<string, ICommand>("List view", ListViewCheckedCommand),
                    new KeyValuePair<string, ICommand>("Thumbnail view", ThumnailViewCheckedCommand),
                    new KeyValuePair<string, ICommand>("Sort ascending", ThumbnailIncreaseSortCommand),
                    new KeyValuePair<string, ICommand>("Sort descending", ThumbnailDecreaseSortCommand),
                    new KeyValuePair<string, ICommand>("Properties", ViewPropertiesCommand)
                };
            }
            StatusMessageOwner = true;
            Plugin.PluginHost.SetMainMenu(_mainMenu);
        }

        public virtual void UnloadMainMenuCommand()
        {
            StatusMessageOwner = false;
            if (Plugin.PluginHost != null)
                Plugin.PluginHost.SetMainMenu(null);
        }

        #endregion

        #region Commands

        private static ICommand Command(ref RelayCommand command, Action<object> execute)
        {
            if (command == null)
                command = new RelayCommand(execute, parameter => true);
            return command;
        }

        private RelayCommand _showListViewCommand;
        public ICommand ShowListViewCommand { get { return Command(ref _showListViewCommand, ShowListViewCommand_Execute); } }

        private RelayCommand _showThumbnailViewCommand;
        public ICommand ShowThumbnailViewCommand { get { return Command(ref _showThumbnailViewCommand, ShowThumbnailViewCommand_Execute); } }

        private RelayCommand _listViewCheckedCommand;
        public ICommand ListViewCheckedCommand { get { return Command(ref _listViewCheckedCommand, ListViewCheckedCommand_Execute); } }

        private RelayCommand _thumnailViewCheckedCommand;
        public ICommand ThumnailViewCheckedCommand { get { return Command(ref _thumnailViewCheckedCommand, ThumnailViewCheckedCommand_Execute); } }

        private RelayCommand _thumbnailIncreaseSortCommand;
        public ICommand ThumbnailIncreaseSortCommand { get { return Command(ref _thumbnailIncreaseSortCommand, parameter => ThumbnailIncreaseSort_Executed()); } }

        private RelayCommand _thumbnailDecreaseSortCommand;
        public ICommand ThumbnailDecreaseSortCommand { get { return Command(ref _thumbnailDecreaseSortCommand, parameter => ThumbnailDecreaseSort_Executed()); } }

        private RelayCommand _viewPropertiesCommand;
        public ICommand ViewPropertiesCommand { get { return Command(ref _viewPropertiesCommand, ViewPropertiesCommand_Execute); } }

        private RelayCommand _deleteCommand;
        public ICommand DeleteCommand { get { return Command(ref _deleteCommand, DeleteCommand_Execute); } }

        private RelayCommand _exportCommand;
        public ICommand ExportCommand { get { return Command(ref _exportCommand, ExportCommand_Execute); } }

        private RelayCommand _readToPlayInfoCancelCommand;
        public ICommand ReadToPlayInfoCancelCommand { get { return Command(ref _readToPlayInfoCancelCommand, parameter => ReadToPlayInfoCancel_Exec()); } }

        public abstract void ShowListViewCommand_Execute(object sender);
        public abstract void ShowThumbnailViewCommand_Execute(object sender);
        public abstract void ListViewCheckedCommand_Execute(object sender);
        public abstract void ThumnailViewCheckedCommand_Execute(object sender);
        public abstract void ThumbnailIncreaseSort_Executed();
        public abstract void ThumbnailDecreaseSort_Executed();
        public abstract void ViewPropertiesCommand_Execute(object sender);
        public abstract void InitPluginContextMenu();

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            _mdListView = null;
            SaveMediaDB();
        }
    }
}
