// Stand-in for the host program: the services it gives a plug-in (player, plug-in tree, format,
// metadata, DRM and CRM managers), its status bar, main menu and test report, as plain objects a
// host window shows.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Evvinor.Interface;
using Evvinor.Interface.Framework;
using Evvinor.Interface.MainUI;
using Evvinor.Interface.Multimedia;
using Evvinor.Interface.Multimedia.DRM;
using Evvinor.Interface.Multimedia.Metadata;

namespace Evvinor.Host
{
    public class PluginTree : IPluginTree
    {
        public DevicePluginBase CurrentPlugin { get; set; }
    }

    public class DeviceHost : IDeviceHost
    {
        public DeviceHost(FolderDevice device)
        {
            DeviceHelper = device;
        }

        public Evvinor.Interface.Device.IDeviceHelper DeviceHelper { get; private set; }

        /// <summary>
        /// The folder phone has no privacy lock, so none is ever cancelled unless a host says so.
        /// </summary>
        public bool IsPrivacyLockCanceled { get; set; }
    }

    public class PluginHost : IPluginHost
    {
        private readonly PlayerControl _player;

        public PluginHost()
        {
            FileFormatManager fileFormats = new FileFormatManager();
            MetadataManager metadata = new MetadataManager();
            _player = new PlayerControl(fileFormats, metadata);
            FileFormatManager = fileFormats;
            MetadataManager = metadata;
            PluginTree = new PluginTree();
            DRMManager = new DRMManager();
            CRMManager = new CRMManager();
        }

        public PlayerControl PlayerBar { get { return _player; } }
        public IPlayerControl Player { get { return _player; } }
        public IPluginTree PluginTree { get; private set; }
        public IFileFormatManager FileFormatManager { get; private set; }
        public IMetadataManager MetadataManager { get; private set; }
        public IDRMService DRMManager { get; private set; }
        public ICRMManager CRMManager { get; private set; }

        public IList<KeyValuePair<string, ICommand>> MainMenu { get; private set; }

        public event Action<string> StatusBarMessageChanged;
        public event Action MainMenuChanged;
        public event Action<DevicePluginBase> Listed;

        public void SetStatusBarMessage(string message)
        {
            if (StatusBarMessageChanged != null)
                StatusBarMessageChanged(message);
        }

        public void SetMainMenu(IList<KeyValuePair<string, ICommand>> commands)
        {
            MainMenu = commands;
            if (MainMenuChanged != null)
                MainMenuChanged();
        }

        public void EndTest(int actionId, BATErrorCode code, string report)
        {
            Console.WriteLine("Test {0}: {1}{2}", actionId, code, report.TrimEnd());
        }

        /// <summary>
        /// What the host does once a page has listed its device: marks it listed, lets it fill its
        /// metadata and stops its loading animation.
        /// </summary>
        public void ListingCompleted(DevicePluginBase plugin)
        {
            plugin.SetListedStatus();
            plugin.GetMetadata();
            plugin.ShowLoadingAnimation(false);
            if (Listed != null)
                Listed(plugin);
        }
    }
}
