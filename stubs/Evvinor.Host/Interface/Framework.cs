// Stand-in for the host program's plug-in framework: the device plug-in base class and the scripted-test types.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using Evvinor.Interface.Device;
using Evvinor.Interface.MainUI;
using Evvinor.Interface.Multimedia;

namespace Evvinor.Interface.Framework
{
    public enum EContentsType
    {
        VIDEO
    }

    public enum BATAction
    {
        ADD,
        DELETE,
        DELETE_ALL,
        LIST,
        PLAY,
        STOP,
        EXPORT,
        EXPORT_ALL
    }

    public enum BATErrorCode
    {
        NONE,
        ERR_BAT_FILE_NOT_FOUND,
        FILE_NOT_FOUND,
        FILE_TRANSFER_ERROR,
        FILE_DRM,
        DEVICE_CONNECTION_ERROR,
        NO_CONTENTS,
        VIDEO_FORMAT_NOT_SUPPORT,
        VIDEO_NOT_PLAYING,
        LIST_MISMATCH,
        DELETE_ERROR
    }

    public class ActionParameter
    {
        private readonly List<string> _fileList = new List<string>();

        public List<string> FileList { get { return _fileList; } }
        public string Folder { get; set; }
        public string Playlist { get; set; }
    }

    public class ActionRequest
    {
        public int ActionID { get; set; }
        public BATAction Action { get; set; }
        public ActionParameter Parameter { get; set; }
    }

    public interface IPlayerControlFramework
    {
        IPlayerControl Player { get; }
    }

    public interface IDeviceHost
    {
        IDeviceHelper DeviceHelper { get; }
        bool IsPrivacyLockCanceled { get; }
    }

    /// <summary>
    /// What the host program knows of a device page: its view, its host objects and the calls the
    /// host makes on it.
    /// </summary>
    public abstract class DevicePluginBase : IDisposable
    {
        protected DevicePluginBase(IPluginHost pluginHost, IDeviceHost deviceHost)
        {
            PluginHost = pluginHost;
            DeviceHost = deviceHost;
        }

        public IPluginHost PluginHost { get; set; }
        public IDeviceHost DeviceHost { get; set; }
        public string PluginName { get; set; }
        public string PluginTreeIconPath { get; set; }
        public UserControl MainView { get; set; }
        public int BatActionID { get; set; }
        public bool IsDispose { get; private set; }

        public IDeviceHelper DeviceHelper
        {
            get { return DeviceHost != null ? DeviceHost.DeviceHelper : null; }
        }

        public virtual void Dispose()
        {
            IsDispose = true;
        }

        /// <summary>
        /// The loaded page becomes the plug-in tree's current page.
        /// </summary>
        public virtual void LoadPlugin()
        {
            PluginHost.PluginTree.CurrentPlugin = this;
        }

        public virtual void UnloadPlugin()
        {
            if (PluginHost.PluginTree.CurrentPlugin == this)
                PluginHost.PluginTree.CurrentPlugin = null;
        }

        /// <summary>
        /// The base holds no work of its own that must finish before the program closes.
        /// </summary>
        public virtual bool IsReadyToClose()
        {
            return true;
        }

        /// <summary>
        /// A request is taken only while the plug-in is alive; its result reaches the host through
        /// the plug-in's EndTest.
        /// </summary>
        public virtual bool DoBasicTest(ActionRequest request)
        {
            Trace.WriteLine(string.Format("Test request {0}: {1}", request.ActionID, request.Action));
            return !IsDispose;
        }

        public abstract void DragOver(object dropInfo);
        public abstract void Drop(object dropInfo);
        public abstract void NeedReload();
        public abstract void SetListedStatus();
        public abstract void GetMetadata();
        public abstract void ShowLoadingAnimation(bool Active);
    }
}
