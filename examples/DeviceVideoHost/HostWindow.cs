/*
 * Builds the main window around the device video page and connects it to the plugin. With no
 * device folder, it shows only the default view and a status line, so `_host` and `_plugin` stay
 * null. Otherwise, it creates a `PluginHost` and a `DeviceVideoPlugin` over a `FolderDevice`. It
 * then copies the host's status message, main menu and player state into WPF controls, and
 * forwards the player buttons, drag and drop, and Refresh to the plugin. After the page first
 * lists the device, the scripted requests run on a worker thread. Closing asks the plugin whether
 * it may close, then unloads and disposes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Evvinor.Host;
using Evvinor.Interface.Device;
using Evvinor.Interface.Framework;
using Evvinor.Plugin.DeviceVideo;
using Evvinor.Plugin.DeviceVideo.Views;
using GongSolutions.Wpf.DragDrop;

namespace DeviceVideoHost
{
    /// <summary>
    /// Does the host program's part: the main menu, the player bar and the status bar around the
    /// Video page, the page's load, drops, close and the scripted test requests.
    /// </summary>
    public class HostWindow : Window
    {
        /// <summary>
        /// Null when the window was started without a device folder. `Refresh_Click`, `OnClosing`
        /// and `OnClosed` check `_plugin` for that case, and the drag handlers are only attached
        /// when both exist.
        /// </summary>
        private readonly PluginHost _host;
        private readonly DeviceVideoPlugin _plugin;
        private readonly List<ActionRequest> _requests;
        /// <summary>
        /// Holds either the default view or the plugin's `MainView`; `Refresh_Click` empties it and
        /// fills it again.
        /// </summary>
        private readonly ContentControl _page = new ContentControl();
        /// <summary>
        /// Its items are rebuilt from `_host.MainMenu` by `ShowMainMenu` each time the host reports
        /// a menu change.
        /// </summary>
        private readonly MenuItem _viewMenu = new MenuItem { Header = "_View" };
        private readonly TextBlock _nowPlaying = new TextBlock { Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock _status = new TextBlock();

        public HostWindow(string deviceFolder, ConnectionMode mode, string deviceName, List<ActionRequest> requests)
        {
            Title = "Device Video";
            Width = 1100;
            Height = 700;
            _requests = requests;

            MenuItem deviceMenu = new MenuItem { Header = "_Device" };
            deviceMenu.Items.Add(MenuButton("_Refresh", Refresh_Click));
            deviceMenu.Items.Add(MenuButton("E_xit", (sender, e) => Close()));
            Menu menu = new Menu();
            menu.Items.Add(deviceMenu);
            menu.Items.Add(_viewMenu);

            DockPanel layout = new DockPanel();
            DockPanel.SetDock(menu, Dock.Top);
            layout.Children.Add(menu);
            StatusBar statusBar = new StatusBar();
            statusBar.Items.Add(_status);
            DockPanel.SetDock(statusBar, Dock.Bottom);
            layout.Children.Add(statusBar);
            Content = layout;

            // This path returns before the host, player bar and drag handlers exist.
            if (deviceFolder == null)
            {
                // Without a device the host shows the page's default view.
                _page.Content = new DeviceVideoDefaultView();
                _status.Text = "No device: start with a device folder.";
                // Added after the menu and status bar, so it is the DockPanel's last child and
                // fills the space left between them.
                layout.Children.Add(_page);
                return;
            }

            _host = new PluginHost();
            _plugin = new DeviceVideoPlugin(_host, new DeviceHost(new FolderDevice(deviceFolder, mode, deviceName)));
            // These handlers are attached before `LoadPlugin` runs, so messages raised while the
            // page loads still reach them. Each one is posted to the window's dispatcher, whatever
            // thread raises it.
            _host.StatusBarMessageChanged += message => OnWindowThread(() => _status.Text = message);
            _host.MainMenuChanged += () => OnWindowThread(ShowMainMenu);
            _host.PlayerBar.StateChanged += () => OnWindowThread(ShowPlayerState);
            // Not posted to the dispatcher: `Host_Listed` only detaches itself and starts a task.
            _host.Listed += Host_Listed;

            StackPanel playerBar = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
            playerBar.Children.Add(PlayerButton("Play", (sender, e) => _host.PlayerBar.PlayButton()));
            playerBar.Children.Add(PlayerButton("Previous", (sender, e) => _host.PlayerBar.Previous()));
            playerBar.Children.Add(PlayerButton("Next", (sender, e) => _host.PlayerBar.Next()));
            playerBar.Children.Add(PlayerButton("Stop", (sender, e) => _host.PlayerBar.Stop()));
            playerBar.Children.Add(_nowPlaying);
            DockPanel.SetDock(playerBar, Dock.Top);
            // The player bar must be added before `_page` so that the page stays the last child
            // and takes the remaining space.
            layout.Children.Add(playerBar);

            _page.Content = _plugin.MainView;
            layout.Children.Add(_page);
            // Runs after `MainView` is placed in `_page`, the same order `Refresh_Click` keeps.
            _plugin.LoadPlugin();

            // Dropping is only enabled when a plugin exists, because both handlers call `_plugin`
            // without a null check.
            AllowDrop = true;
            DragOver += HostWindow_DragOver;
            Drop += HostWindow_Drop;
        }

        private static MenuItem MenuButton(string header, RoutedEventHandler click)
        {
            MenuItem item = new MenuItem { Header = header };
            item.Click += click;
            return item;
        }

        private static Button PlayerButton(string text, RoutedEventHandler click)
        {
            Button button = new Button { Content = text, MinWidth = 70, Margin = new Thickness(0, 0, 4, 0) };
            button.Click += click;
            return button;
        }

        private void OnWindowThread(Action action)
        {
            // `BeginInvoke` queues the action and returns at once. Updates therefore run later on
            // the window's thread, in the order they were posted.
            Dispatcher.BeginInvoke(action);
        }

        private void ShowMainMenu()
        {
            // The menu is cleared first, so a null `MainMenu` leaves the View menu empty instead
            // of keeping stale commands.
            _viewMenu.Items.Clear();
            if (_host.MainMenu == null)
                return;
            foreach (KeyValuePair<string, System.Windows.Input.ICommand> command in _host.MainMenu)
                _viewMenu.Items.Add(new MenuItem { Header = command.Key, Command = command.Value });
        }

        private void ShowPlayerState()
        {
            PlayerControl player = _host.PlayerBar;
            // For example, with `IsPlaying` false this shows "Stopped " followed by
            // `DisplayMessageMain`.
            _nowPlaying.Text = string.Format("{0} {1}", player.IsPlaying ? "Playing" : "Stopped", player.DisplayMessageMain);
        }

        /// <summary>
        /// The host's refresh: the page must list again, and it does when its view is shown anew.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            if (_plugin == null)
                return;
            // The order matters: mark the page for reload, unload it, then take its view out of
            // `_page`. Putting the view back is queued at Loaded priority, which is below
            // rendering, so the removal is laid out before the view is shown anew and `LoadPlugin`
            // runs.
            _plugin.NeedReload();
            _plugin.UnloadPlugin();
            _page.Content = null;
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                _page.Content = _plugin.MainView;
                _plugin.LoadPlugin();
            }));
        }

        private void HostWindow_DragOver(object sender, DragEventArgs e)
        {
            // The plugin decides the allowed effects on the `DropInfo`, and they are copied back
            // to the event. Marking the event handled stops further routing.
            DropInfo dropInfo = new DropInfo(e.Data);
            _plugin.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private void HostWindow_Drop(object sender, DragEventArgs e)
        {
            _plugin.Drop(new DropInfo(e.Data));
            e.Handled = true;
        }

        /// <summary>
        /// Once the page has first listed the device, the test requests go to it one by one on a
        /// worker thread.
        /// </summary>
        private void Host_Listed(DevicePluginBase plugin)
        {
            // Detached on the first listing, so later listings, such as after Refresh, never run
            // the requests again.
            _host.Listed -= Host_Listed;
            if (_requests.Count == 0)
                return;
            // Requests run in list order, one at a time; each waits for `DoBasicTest` before the
            // next starts. Running them off the window's thread keeps the UI free while they work.
            Task.Factory.StartNew(() =>
            {
                foreach (ActionRequest request in _requests)
                {
                    Console.WriteLine("Request {0}: {1}", request.ActionID, request.Action);
                    if (!_plugin.DoBasicTest(request))
                        Console.WriteLine("Test {0}: not taken", request.ActionID);
                }
            });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The plugin can veto closing, for example while it is busy; with no plugin, the
            // window always closes.
            if (_plugin != null && !_plugin.IsReadyToClose())
                e.Cancel = true;
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (_plugin != null)
            {
                // Unload comes before `Dispose`, matching the unload step in `Refresh_Click`.
                _plugin.UnloadPlugin();
                _plugin.Dispose();
            }
            base.OnClosed(e);
        }
    }
}
