/*
 * Hosts the device video page. The constructor builds the view and its view model and joins them
 * through DataContext, and the overrides forward the host's lifecycle, drag-and-drop, reload and
 * test calls to that view model. IsListed on the view model is state shared across calls:
 * NeedReload clears it, SetListedStatus sets it, and LoadPlugin refreshes the contents information
 * whenever it is false or no items were added. Dispose drops the view model first, and after that
 * each override that checks it does nothing. IsReadyToClose saves the list's column widths to user
 * settings.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Evvinor.Interface.Framework;
using Evvinor.Interface.MainUI;
using System.Diagnostics;
using Evvinor.Locale.Resources;
using Evvinor.MVVM;
using GongSolutions.Wpf.DragDrop;
using Evvinor.Plugin.DeviceVideo.Properties;
using Evvinor.Interface.Multimedia;

namespace Evvinor.Plugin.DeviceVideo
{
    public class DeviceVideoPlugin : DevicePluginBase, IPlayerControlFramework
    {
        public DeviceVideoVM DeviceVideoVM { get; set; }

        public DeviceVideoPlugin(IPluginHost pluginHost, IDeviceHost deviceHost)
            : base(pluginHost, deviceHost)
        {
            PluginHost = pluginHost;
            PluginName = Res.MNU_Video;
            PluginTreeIconPath = "pack://application:,,,/Evvinor.Theme;Component/Images/Main/sidebar_movie_icon.png";

            // MainView is created here, read by IsReadyToClose for its list view, and cleared in
            // Dispose.
            MainView = new DeviceVideoView();
            DeviceVideoVM = new DeviceVideoVM(this, false);
            MainView.DataContext = DeviceVideoVM;
        }

        public override void Dispose()
        {
            // The view model is disposed before the base cleanup. The host, device host and view
            // references are cleared only after base.Dispose, so they remain set while it runs.
            if (DeviceVideoVM != null)
                DeviceVideoVM.Dispose();

            DeviceVideoVM = null;

            base.Dispose();

            PluginHost = null;
            DeviceHost = null;
            MainView = null;
        }

        public override void LoadPlugin()
        {
			if (DeviceVideoVM != null)
			{
				// OnPluginLoaded runs on every load. The contents refresh below runs only when
				// IsListed is false, as after NeedReload, or when no items have been added.
				DeviceVideoVM.OnPluginLoaded();

				if ((!DeviceVideoVM.IsListed) || (!DeviceVideoVM.IsItemsAdded))
				{
					DeviceVideoVM.StatusMessageOwner = true;
					DeviceVideoVM.SetContentsInfo();
				}
			}

            base.LoadPlugin();
        }

		public override void UnloadPlugin()
		{
			if (DeviceVideoVM != null)
			{
				// UnloadPlugin keeps the view model; only Dispose drops it, so a later LoadPlugin
				// reuses the same instance.
				DeviceVideoVM.HideMoviePlayer();
				DeviceVideoVM.UnloadMainMenuCommand();
			}

            base.UnloadPlugin();
		}

	    public IPlayerControl Player
        {
            get
            {
                // Returns null when the plugin has no host, for example after Dispose has cleared
                // it.
                if (PluginHost != null)
                {
                    return PluginHost.Player;
                }

                return null;
            }
        }

        public override void DragOver(object dropInfo)
        {
            // Only a DropInfo argument reaches the view model.
            if (dropInfo != null && dropInfo is DropInfo && DeviceVideoVM != null)
            {
                DeviceVideoVM.DragOver(dropInfo as DropInfo);
            }
        }

        public override void Drop(object dropInfo)
        {
			if (DeviceVideoVM != null)
			{
				// The as-cast hands the view model null when the argument is not a DropInfo.
				DeviceVideoVM.Drop(dropInfo as DropInfo);
			}
        }

        public override bool IsReadyToClose()
        {
            DeviceVideoView deviceVideoView = MainView as DeviceVideoView;
            if (deviceVideoView != null)
            {
                GridView gridView = deviceVideoView.ui_listview.View as GridView;
                if (gridView != null)
                {
                        // Widths are saved only when the ColumnHeaders setting exists. The old
                        // width list is cleared so that it is rebuilt from the current columns.
                        if (Settings.Default.ColumnHeaders != null)
                        {
                            Settings.Default.ColumnHeaderSize.Clear();
                            foreach (object column in gridView.Columns)
                            {
                                GridViewColumn gridViewColumn = column as GridViewColumn;
                                // Columns without a header are skipped, so the saved list holds
                                // only headed columns, in the order of the Columns collection.
                                if (gridViewColumn.Header != null)
                                {
                                    // For an MTP connection, the image column size from settings
                                    // is inserted once, ahead of the first saved width. Example:
                                    // headed columns of width 200, 100 and 80 are saved as
                                    // [VideoImageHeaderSize, 200, 100, 80] over MTP and as [200,
                                    // 100, 80] otherwise.
                                    if ( deviceVideoView.connType == DeviceVideoView.ConnectionMode.MTP && Settings.Default.ColumnHeaderSize.Count == 0)
                                    {
                                        Settings.Default.ColumnHeaderSize.Add(Settings.Default.VideoImageHeaderSize);
                                    }
                                    Settings.Default.ColumnHeaderSize.Add(gridViewColumn.Width);
                                }
                            }

                            try
                            {
                                // A failed save is only traced, and closing still proceeds to the
                                // base result.
                                Settings.Default.Save();
                            }
                            catch (Exception err)
                            {
                                Trace.WriteLine(err.Message + err.StackTrace);
                            }
                        }
                    
                }
            }

            return base.IsReadyToClose();
        }

        public override void NeedReload()
        {
            if (DeviceVideoVM != null)
            {
                // Clearing IsListed makes the next LoadPlugin refresh the contents information.
                DeviceVideoVM.IsListed = false;
                DeviceVideoVM.InitListFlag();
            }
        }

        public override void SetListedStatus()
        {
            if (DeviceVideoVM != null)
                DeviceVideoVM.IsListed = true;
        }

        public override void GetMetadata()
        {
            if (DeviceVideoVM != null)
                DeviceVideoVM.GetMetaData();
        }

        public override void ShowLoadingAnimation(bool Active)
        {
            if (DeviceVideoVM != null)
                DeviceVideoVM.ShowLoadingAnimation = Active;
        }

        public override bool DoBasicTest(ActionRequest request)
        {
            // The action ID is recorded even when the view model is null, because this line runs
            // before that check.
            this.BatActionID = request.ActionID;
            Trace.WriteLine("Test BAT - Device Video");
            if (DeviceVideoVM != null)
            {
                switch (request.Action)
                {
                    case BATAction.ADD:
                        if (request.Parameter != null)
                        {
                            // An explicit file list takes precedence over Folder, and with neither
                            // of them ADD does nothing. FileList is assumed to be non-null here.
                            if (request.Parameter.FileList.Count > 0)
                            {
                                DeviceVideoVM.BATImportTest(request.Parameter.FileList.ToArray(), request.Parameter.Playlist);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(request.Parameter.Folder))
                                {
                                    // A null result from the folder lookup ends the test with a
                                    // file-not-found code instead of importing.
                                    string[] fileNames = DeviceVideoVM.GetFilesFromDirectory(request.Parameter.Folder);
                                    if (fileNames != null)
                                    {
                                        DeviceVideoVM.BATImportTest(fileNames, request.Parameter.Playlist);
                                    }
                                    else
                                    {
                                        DeviceVideoVM.EndTest(BATErrorCode.ERR_BAT_FILE_NOT_FOUND, string.Empty);
                                    }
                                }
                            }
                            
                        }

                        break;
                    case BATAction.DELETE:
                        DeviceVideoVM.BATDeleteTest(request.Parameter.FileList, EMediaType.VIDEO);
                        break;

                    case BATAction.DELETE_ALL:
                        DeviceVideoVM.BATDeleteAllTest(EMediaType.VIDEO);
                        break;

                    case BATAction.LIST:
                        // A null parameter or an empty Folder calls the overload without a folder;
                        // otherwise the folder is passed on.
                        if (request.Parameter == null || string.IsNullOrEmpty(request.Parameter.Folder))
                            DeviceVideoVM.BATListTest(EContentsType.VIDEO);
                        else
                            DeviceVideoVM.BATListTest(EContentsType.VIDEO, request.Parameter.Folder);
                        break;

                    case BATAction.PLAY:
                        DeviceVideoVM.BATVideoPlay();
                        // Blocks the calling thread for 3000 ms, that is 3 seconds, after playback
                        // is started and before base.DoBasicTest runs.
                        System.Threading.Thread.Sleep(3000);
                        break;

                    case BATAction.STOP:
                        DeviceVideoVM.BATVideoStop();
                        break;

                    case BATAction.EXPORT:
                        // EXPORT needs both a non-empty file list and a destination folder;
                        // otherwise the request is skipped without any error.
                        if (request.Parameter != null && request.Parameter.FileList.Count > 0 && !string.IsNullOrEmpty(request.Parameter.Folder))
                        {
                            DeviceVideoVM.BATExportTest(request.Parameter.FileList.ToArray(), request.Parameter.Folder, EMediaType.VIDEO);
                        }
                        break;

                    case BATAction.EXPORT_ALL:
                        if (request.Parameter != null && !string.IsNullOrEmpty(request.Parameter.Folder))
                            DeviceVideoVM.BATExportTest(null, request.Parameter.Folder, EMediaType.VIDEO);
                        break;

                    default:
                        break;
                }
            }
            // The base test runs after every action, including unknown ones, and also when the
            // view model is null.
            return base.DoBasicTest(request);
        }
    }
}
