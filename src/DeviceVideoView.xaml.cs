/*
 * Shows a device's video files in a sortable list view that switches between a grid of detail
 * columns and a thumbnail layout grouped by date or folder. On first load it reads the connection
 * mode from the DeviceVideoVM data context, picks grid or thumbnail mode, and rebuilds the visible
 * columns from the saved settings. It then binds four dependency properties two-way to the view
 * model. Changes to those properties regroup the thumbnail view, force a list refresh or sync the
 * memory-type radio buttons. Columns are shown and hidden through the header context menu: hidden
 * columns wait in columnList, while the settings list ColumnHeaders keeps resource key names in
 * display order. Group header checkboxes and borders turn clicks into selecting or deselecting
 * every item of a group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using System.Windows.Documents;
using System.Windows.Threading;

using Evvinor.Locale.Resources;
using Evvinor.UI.Util;
using Evvinor.UI.Controls;
using Evvinor.Interface.ContentManager;

using Evvinor.Plugin.DeviceCommonLib.ViewModel;
using Evvinor.Interface.Device;
using Evvinor.Plugin.DeviceCommonLib;
using Evvinor.Interface.Util;

namespace Evvinor.Plugin.DeviceVideo
{
    /// <summary>
    /// Interaction logic for DeviceVideoView.xaml
    /// </summary>
    public partial class DeviceVideoView : UserControl
    {
        /// <summary>
        /// Width cache for ui_brdTabArea_SizeChanged: EmptyArea is the tab area width minus the
        /// slider panel width, and it decides whether the slider panel fits.
        /// </summary>
        private double SavebrdTabAreaWidth = 0;
        private double SaveTabAreardbGridWidth = 0;
        private double EmptyArea = 0;

        /// <summary>
        /// Width threshold shared by both SizeChanged handlers; the slider panel is shown only when
        /// this much room, less a 0.2 tolerance in the panel handler, is available.
        /// </summary>
        private double Savescale_sliderWidth = 147.99650013488832;

        /// <summary>
        /// Sort state reapplied whenever the grid style is set in ChangeListType. The constructor
        /// fills it with FileName ascending, and ui_lsvList_SortChangedEvent replaces it only while
        /// the list is in grid mode.
        /// </summary>
        private SortableListView.SortMember ListSortType;
        /// <summary>
        /// Pool of columns currently taken out of the grid. InitColumn and InitializeColumn_Click
        /// fill it with columns missing from the header list, RemoveListViewColumn adds to it, and
        /// AddListViewColumn takes columns back out of it.
        /// </summary>
        private List<SortableGridViewColumn> columnList = new List<SortableGridViewColumn>();

        /// <summary>
        /// SetConMode and the Loaded handler set only MTP or MSC; this choice drives the default
        /// header set, the width offset and the auto-fit widths.
        /// </summary>
        public enum ConnectionMode
        {
            General,
            MSC,
            MTP,
        }
        /// <summary>
        /// With MTP the default and ordering header lists start at FileName; with any other mode
        /// they start with the Image column.
        /// </summary>
        public ConnectionMode connType = ConnectionMode.MTP;

        /// <summary>
        /// Grid position of the column whose header opened the context menu; AddListViewColumn
        /// inserts a re-shown column there, and 0 means append at the end.
        /// </summary>
        private int currentHeaderIndex = 0;
        /// <summary>
        /// Set in the Loaded handler for USB accessory and Bluetooth connections; while true,
        /// ChangeListType turns every request into GRID.
        /// </summary>
        private bool bMobileMode = false;
        /// <summary>
        /// Offset added to the saved-width index in InitColumn: 1 when connType is MTP and 0 when
        /// it is MSC, as set by SetConMode.
        /// </summary>
        public int nISMTPIndex = 0;
        #region GroupingType
        /// <summary>
        /// Bound two-way to the view model's GroupingType in the Loaded handler; the default is
        /// None, which ChangeGroupDescription treats like Day.
        /// </summary>
        public static readonly DependencyProperty GroupingTypeProperty =
            DependencyProperty.Register("GroupingType", typeof(VideoGroupingKind), typeof(DeviceVideoView), new PropertyMetadata(VideoGroupingKind.None, OnGroupingTypeChanged));

        /// <summary>
        /// ChangeGroupDescription returns at once unless the list is in thumbnail mode, so a
        /// grouping change made in grid mode only takes effect when the thumbnail view next
        /// regroups.
        /// </summary>
        private static void OnGroupingTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DeviceVideoView view = o as DeviceVideoView;
            if (view != null)
            {
                view.ChangeGroupDescription();
            }
        }
        public VideoGroupingKind GroupingType
        {
            get { return (VideoGroupingKind)GetValue(GroupingTypeProperty); }
            set { SetValue(GroupingTypeProperty, value); }
        }
        #endregion
        #region SortType
        /// <summary>
        /// The direction stored here becomes the direction of the SortDescription that
        /// ChangeGroupDescription adds next to each grouping.
        /// </summary>
        public static readonly DependencyProperty SortTypeProperty =
            DependencyProperty.Register("SortType", typeof(ListSortDirection), typeof(DeviceVideoView), new PropertyMetadata(ListSortDirection.Ascending, OnSortTypeChanged));

        /// <summary>
        /// Static, so one value is shared by every DeviceVideoView instance; it is separate from
        /// the local variables named view in the property-changed callbacks.
        /// </summary>
        public static GridView view { get; set; }

        private static void OnSortTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DeviceVideoView view = o as DeviceVideoView;
            if (view != null)
            {
                view.ChangeGroupDescription();
            }
        }
        public ListSortDirection SortType
        {
            get { return (ListSortDirection)GetValue(SortTypeProperty); }
            set { SetValue(SortTypeProperty, value); }
        }
        #endregion

        #region gridview 강제로 갱신시키기
        /// <summary>
        /// Works as a one-shot trigger: the view model sets it true, UIUpdateBack refreshes the
        /// list and then puts it back to false.
        /// </summary>
        public static readonly DependencyProperty UIUpdateProperty =

            DependencyProperty.Register("UIUpdate", typeof(bool), typeof(DeviceVideoView), new PropertyMetadata(false, UIUpdateCall));

        private static void UIUpdateCall(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DeviceVideoView view = o as DeviceVideoView;
            if (view != null)
            {
                view.UIUpdateBack();
            }
        }
        public bool UIUpdate
        {
            get { return (bool)GetValue(UIUpdateProperty); }
            set { SetValue(UIUpdateProperty, value); }
        }
        /// <summary>
        /// Refreshes the items and forces a layout pass. Reapplying the list type and grouping is
        /// queued at ContextIdle, so it runs after the dispatcher has finished pending layout and
        /// render work.
        /// </summary>
        public void UIUpdateBack()
        {
            if (UIUpdate == true)
            {
                ui_listview.Items.Refresh();
                ui_listview.UpdateLayout();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    this.ChangeListType(this.ui_listview.CurrentViewType);
                    this.ChangeGroupDescription();
                }));
                // A dependency property callback fires only when the value changes, so this reset
                // lets the next true trigger again. The reset re-enters UIUpdateCall, where the
                // true check makes the call do nothing, and the two-way binding carries the false
                // back to the view model.
                UIUpdate = false;
            }

        }
        #endregion
        #region UseViewEMemoryType
        /// <summary>
        /// Internal/External 메모리 선택 Noti           
        /// </summary>
        public static readonly DependencyProperty UseViewEMemoryTypeProperty =
            DependencyProperty.Register("UseViewEMemoryType", typeof(EMemoryType), typeof(DeviceVideoView), new PropertyMetadata(EMemoryType.TOTAL, UseViewEMemoryTypeCall));

        /// <summary>
        /// Runs when the bound memory type changes, including the first value that arrives through
        /// the binding set up in the Loaded handler.
        /// </summary>
        private static void UseViewEMemoryTypeCall(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DeviceVideoView view = o as DeviceVideoView;
            if (view != null)
            {
                view.UseViewEMemoryTypeBack();
            }
        }
        public EMemoryType UseViewEMemoryType
        {
            get { return (EMemoryType)GetValue(UseViewEMemoryTypeProperty); }
            set { SetValue(UseViewEMemoryTypeProperty, value); }
        }
        /// <summary>
        /// 화면 UI값을 MemoryType값으로 변경
        /// </summary>
        public void UseViewEMemoryTypeBack()
        {
            // Each memory type checks its button in both the ui_ and th_ toolbars so the two stay
            // in step; a value without a case leaves both toolbars as they were.
            switch (UseViewEMemoryType)
            {
                case EMemoryType.TOTAL:
                    th_ui_rdb_Total.IsChecked = true;
                    ui_rdb_Total.IsChecked = true;
                    break;
                case EMemoryType.INTERNAL:
                    th_ui_rdb_Internal.IsChecked = true;
                    ui_rdb_Internal.IsChecked = true;
                    break;
                case EMemoryType.INTERNAL_2:
                    th_ui_rdb_Internal_2.IsChecked = true;
                    ui_rdb_Internal_2.IsChecked = true;
                    break;
                case EMemoryType.INTERNAL_3:
                    th_ui_rdb_Internal_3.IsChecked = true;
                    ui_rdb_Internal_3.IsChecked = true;
                    break;
                case EMemoryType.EXTERNAL_1:
                    th_ui_rdb_external_1.IsChecked = true;
                    ui_rdb_external_1.IsChecked = true;
                    break;
            }
        }

        #endregion
        /// <summary>
        /// Maps the view model's connection mode onto the local enum: WIFI, BLUETOOTH and
        /// USB_ACCESORY give MTP, USB_SERIAL and USB_SERIAL_COM give MSC, and any other mode or a
        /// missing view model gives MTP. nISMTPIndex is set to match each time.
        /// </summary>
        public void SetConMode()
        {
            DeviceVideoVM viewModel = this.DataContext as DeviceVideoVM;
            if (viewModel == null)
            {
                connType = ConnectionMode.MTP;
                nISMTPIndex = 1;
            }
            else
            {
                if (viewModel.getConMode() == Evvinor.Interface.Device.ConnectionMode.WIFI || viewModel.getConMode() == Evvinor.Interface.Device.ConnectionMode.BLUETOOTH || viewModel.getConMode() == Evvinor.Interface.Device.ConnectionMode.USB_ACCESORY)
                {
                    connType = ConnectionMode.MTP;
                    nISMTPIndex = 1;

                }
                else if (viewModel.getConMode() == Evvinor.Interface.Device.ConnectionMode.USB_SERIAL || viewModel.getConMode() == Evvinor.Interface.Device.ConnectionMode.USB_SERIAL_COM)
                {
                    connType = ConnectionMode.MSC;
                    nISMTPIndex = 0;
                }
                else
                {
                    connType = ConnectionMode.MTP;
                    nISMTPIndex = 1;
                }
            }
        }

        /// <summary>
        /// XAML controls exist only after InitializeComponent, so the sort defaults and the
        /// ui_listview handlers are set after it. The default sort is FileName ascending at the
        /// first level, with FileName, CreateDate and FileSize as the base sort list.
        /// </summary>
        public DeviceVideoView()
        {
            InitializeComponent();
            //Sorting
            List<string> listBaseSortList = new List<string>();
            listBaseSortList.Add("FileName");
            listBaseSortList.Add("CreateDate");
            listBaseSortList.Add("FileSize");
            ListSortType.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
            ListSortType.SortName = "FileName";
            ListSortType.SortLevel = Evvinor.UI.Controls.SortKind.First;
            ListSortType.BaseSortList = listBaseSortList;

            Loaded += new RoutedEventHandler(DeviceVideoView_Loaded);

            // This handler and ui_listview_LayoutUpdated both enable Delete and Save only while
            // the list has at least one item. LayoutUpdated fires after every layout pass, so the
            // buttons follow the item count even when the current item does not change.
            ui_listview.Items.CurrentChanged += new EventHandler(Items_CurrentChanged);

            ui_listview.LayoutUpdated += new EventHandler(ui_listview_LayoutUpdated);
        }
        private void ui_listview_LayoutUpdated(object sender, EventArgs e)
        {
            if (ui_listview.Items.Count <= 0)
            {
                this.ui_btn_Del.IsEnabled = false;
                this.ui_btn_Save.IsEnabled = false;
            }
            else
            {
                this.ui_btn_Del.IsEnabled = true;
                this.ui_btn_Save.IsEnabled = true;
            }
        }

        private void Items_CurrentChanged(object sender, EventArgs e)
        {
            if (ui_listview.Items.Count <= 0)
            {
                this.ui_btn_Del.IsEnabled = false;
                this.ui_btn_Save.IsEnabled = false;
            }
            else
            {
                this.ui_btn_Del.IsEnabled = true;
                this.ui_btn_Save.IsEnabled = true;
            }
        }

        /// <summary>
        /// Setup is meant to run once. Removing a freshly made delegate still works because
        /// delegates compare by target and method. The order matters: mobile mode is decided first,
        /// SetConMode must run before InitColumn because the header lists depend on connType, and
        /// the bindings come last.
        /// </summary>
        private void DeviceVideoView_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsLoaded)
            {
                Loaded -= new RoutedEventHandler(DeviceVideoView_Loaded);
            }

            DeviceVideoVM viewModel = this.DataContext as DeviceVideoVM;
            if (viewModel == null)
            {
                connType = ConnectionMode.MTP;
            }
            else
            {
                // For USB accessory and Bluetooth connections the thumbnail choice is disabled and
                // the list is switched to grid at once.
                if (viewModel.getConMode() == Evvinor.Interface.Device.ConnectionMode.USB_ACCESORY || viewModel.getConMode() == Evvinor.Interface.Device.ConnectionMode.BLUETOOTH)
                {
                    this.bMobileMode = true;
                    this.ui_rdbThumbnail.IsEnabled = false;
                    ChangeListType(ViewType.GRID);
                }
            }

            SetConMode();
            // The list radio starts checked whatever mode was chosen above.
            ui_rdbList.IsChecked = true;

            InitColumn();

            // These bindings have no explicit Source, so they resolve against the DataContext.
            // When a bound value differs from the property default, the matching changed callback
            // runs during this setup.
            Binding binding = new Binding("GroupingType");
            binding.Mode = BindingMode.TwoWay;
            SetBinding(GroupingTypeProperty, binding);

            Binding sortBinding = new Binding("SortType");
            sortBinding.Mode = BindingMode.TwoWay;
            SetBinding(SortTypeProperty, sortBinding);
            Binding uiUpdateBinding = new Binding("UIUpdate");
            uiUpdateBinding.Mode = BindingMode.TwoWay;
            this.SetBinding(UIUpdateProperty, uiUpdateBinding);

            Binding memoryTypeBinding = new Binding("UseViewEMemoryType");
            memoryTypeBinding.Mode = BindingMode.TwoWay;
            this.SetBinding(UseViewEMemoryTypeProperty, memoryTypeBinding);
           
        }

        /// <summary>
        /// A checked box selects every item; unchecked and the indeterminate null state both clear
        /// the selection.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                if (checkbox.IsChecked == true)
                {
                    ui_listview.SelectAll();
                }
                else
                {
                    ui_listview.UnselectAll();
                }
            }
        }

        /// <summary>
        /// Same rule as CheckBox_Click, for the checkbox placed in the column header.
        /// </summary>
        private void ListViewHeader_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                if (checkbox.IsChecked == true)
                {
                    ui_listview.SelectAll();
                }
                else
                {
                    ui_listview.UnselectAll();
                }
            }
        }

        /// <summary>
        /// The menu item text is matched against column HeaderInfo values in AddListViewColumn; an
        /// empty header does nothing.
        /// </summary>
        private void ListViewHeader_ContextMenu_Checked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
                return;

            string header = menuItem.Header.ToString();

            if (string.IsNullOrEmpty(header))
            {
                return;
            }

            AddListViewColumn(header);
        }

        /// <summary>
        /// Unchecking is undone when the grid has two or fewer columns, header-less ones included.
        /// For example, with three columns, one can be hidden; once two remain, every later uncheck
        /// is re-checked and ignored.
        /// </summary>
        private void ListViewHeader_ContextMenu_Unchecked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            else
            {
                GridView gridview = ui_listview.View as GridView;
                if (gridview == null)
                    return;
                if (gridview.Columns.Count <= 2)
                {
                    menuItem.IsChecked = true;
                    return;
                }
            }
            string header = menuItem.Header.ToString();

            if (string.IsNullOrEmpty(header))
            {
                return;
            }

            RemoveListViewColumn(header);
        }

        /// <summary>
        /// Runs before the menu shows. It records where the clicked column sits and sets each
        /// item's check mark from the columns now visible.
        /// </summary>
        private void ListViewHeader_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            
            this.currentHeaderIndex = 0;

            GridView gridview = ui_listview.View as GridView;
            ContextMenu menu = sender as ContextMenu;
            if (gridview == null || menu == null)
                return;

            // When PlacementTarget is not a column header, the cast gives null and reading Column
            // throws; the empty catch leaves focus null.
            SortableGridViewColumn focus = null;
            try {
                focus = (menu.PlacementTarget as GridViewColumnHeader).Column as SortableGridViewColumn;
            }
            catch
            {
            }
            // With no column found, currentHeaderIndex stays 0, so a column added next is
            // appended, and the check marks are left as they were.
            if (focus == null)
                return;

            if (!string.IsNullOrEmpty(focus.HeaderInfo))
            {
                // currentHeaderIndex becomes the position of the column the menu was opened on. If
                // no column matches, it ends up equal to the column count.
                foreach (SortableGridViewColumn column in gridview.Columns)
                {
                    if (focus.HeaderInfo.Equals(column.HeaderInfo))
                    {
                        break;
                    }
                    this.currentHeaderIndex++;
                }
            }

            // An item is checked exactly when its header text equals the HeaderInfo of a visible
            // column, so the menu mirrors the grid each time it opens.
            for (int i = 0; i < menu.Items.Count; i++)
            {
                MenuItem item = menu.Items[i] as MenuItem;
                if (item != null)
                {
                    bool isChecked = false;
                    foreach (SortableGridViewColumn column in gridview.Columns)
                    {
                        if (!string.IsNullOrEmpty(column.HeaderInfo))
                        {
                            if (item.Header.ToString().Equals(column.HeaderInfo))
                            {
                                isChecked = true;
                                break;
                            }
                        }
                    }
                    item.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Shows a hidden column again. It does nothing if the header is already in the grid or not
        /// in the pool. It gives the column a width, inserts it in the grid and in the saved header
        /// list, and takes it out of the pool.
        /// </summary>
        private void AddListViewColumn(string headerName)
        {


            GridView gridview = ui_listview.View as GridView;
            if (gridview == null)
                return;

            bool isContainsColumn = false;
            foreach (SortableGridViewColumn column in gridview.Columns)
            {
                if (!string.IsNullOrEmpty(column.HeaderInfo))
                {
                    if (headerName.Equals(column.HeaderInfo))
                    {
                        isContainsColumn = true;
                        break;
                    }
                }
            }

            if (isContainsColumn == true)
                return;

            SortableGridViewColumn addColumn = null;
            foreach (SortableGridViewColumn column in columnList)
            {
                if (headerName.Equals(column.HeaderInfo))
                {
                    addColumn = column;
                    break;
                }
            }

            if (addColumn != null)
            {
                // A column that was never measured can report NaN or 0 as its actual width; it
                // then gets 100 so it does not reappear with no width.
                if(!double.IsNaN(addColumn.ActualWidth)&&addColumn.ActualWidth >0)
                {
                    addColumn.Width = addColumn.ActualWidth;
                }
                else
                {
                    addColumn.Width = 100;
                }
                // Zero means no column was located when the menu opened, so the column goes to the
                // end of both the grid and the saved list.
                if(this.currentHeaderIndex ==0)
                {
                    gridview.Columns.Add(addColumn);
                    Properties.Settings.Default.ColumnHeaders.Add(GetResourceName(addColumn.HeaderInfo));
                }
                else
                {
                    try
                    {
                        // In every branch an index of 1 is moved to 2, so a column is never
                        // inserted at grid position 1. For example, opening the menu on the column
                        // at index 1 places the new column right after it.
                        if (connType == ConnectionMode.MSC)
                        {
                            if (currentHeaderIndex == 1)
                                currentHeaderIndex++;
                        }
                        else if (connType == ConnectionMode.MTP)
                        {
                            if (currentHeaderIndex == 1)
                                currentHeaderIndex++;
                        }
                        else
                        {
                            if (currentHeaderIndex == 1)
                                currentHeaderIndex++;
                        }
                        // Insert throws when the index is past the column count, and the catch
                        // then appends to both lists instead. Example of the saved-list index:
                        // grid index 3 with five saved keys inserts at 2.
                        gridview.Columns.Insert(currentHeaderIndex, addColumn);
                        // The saved list has no checkbox column, and may be shorter than the grid.
                        Properties.Settings.Default.ColumnHeaders.Insert(Math.Min(currentHeaderIndex - 1, Properties.Settings.Default.ColumnHeaders.Count), GetResourceName(addColumn.HeaderInfo));
                    }
                    catch
                    {
                        gridview.Columns.Add(addColumn);
                        Properties.Settings.Default.ColumnHeaders.Add(GetResourceName(addColumn.HeaderInfo));
                    }
                }

                // Once the column is back in the grid it leaves the pool, so a later add of the
                // same header finds nothing to add.
                columnList.Remove(addColumn);
            }
        }

        /// <summary>
        /// Unlike AddListViewColumn, this matches on Header.ToString(). The Contains check keeps a
        /// column from entering the pool twice, and the saved key is removed only when the column
        /// is new to the pool.
        /// </summary>
        private void RemoveListViewColumn(string headerName)
        {
            GridView gridview = ui_listview.View as GridView;
            SortableGridViewColumn removeColumn = null;
            foreach (SortableGridViewColumn column in gridview.Columns)
            {
                if (column.Header != null && headerName.Equals(column.Header.ToString()))
                {
                    removeColumn = column;
                    break;
                }
            }

            if (removeColumn != null)
            {
                gridview.Columns.Remove(removeColumn);
                if (!columnList.Contains(removeColumn))
                {
                    columnList.Add(removeColumn);
                    Properties.Settings.Default.ColumnHeaders.Remove(GetResourceName(removeColumn.HeaderInfo));
                }
            }
        }

        /// <summary>
        /// The first run, or missing settings, builds the defaults through InitializeColumn_Click.
        /// Otherwise the columns are reordered to match the saved headers and given the saved
        /// widths. Header-less columns keep their own index; a headed column goes to its position
        /// in GetHeaders plus the header-less columns seen so far; unmatched columns go to the
        /// pool.
        /// </summary>
        private void InitColumn()
        {
            if ((Properties.Settings.Default.ColumnHeaders == null)
                || (Properties.Settings.Default.ColumnHeaderSize == null)
                )
            {
                Properties.Settings.Default.ColumnHeaders = new ArrayList();
                Properties.Settings.Default.ColumnHeaderSize = new ArrayList();
                
                InitializeColumn_Click(null, null);
                return;
            }

            // These are display strings: FileName (with Image first for non-MTP modes), then each
            // saved key that GetHeaders knows, in saved order.
            ArrayList columnHeaders = GetHeaders();
            GridView gridView = ui_listview.View as GridView;                       
            Dictionary<int, SortableGridViewColumn> sortedDictionary = new Dictionary<int, SortableGridViewColumn>();

            int ignoreIndex = 0;

            foreach (SortableGridViewColumn column in gridView.Columns)
            {
                bool isAdded = false;

                if (column.Header == null)
                {
                    int index = gridView.Columns.IndexOf(column);
                    sortedDictionary.Add(index, column);
                    ignoreIndex++;
                }
                else
                {
                    string header = column.HeaderInfo;
                    foreach (object headerInfo in columnHeaders)
                    {
                        if (header.Equals(headerInfo.ToString()))
                        {
                            // Example: headers [FileName, PlayingTime, Resolution] and one
                            // header-less column at grid index 0. That column gets key 0 and
                            // ignoreIndex becomes 1, so Resolution gets key 2 + 1 = 3. Only
                            // header-less columns met before a column shift its key.
                            int index = columnHeaders.IndexOf(header);
                            sortedDictionary.Add(index + ignoreIndex, column);
                            isAdded = true;
                            break;
                        }
                    }

                    if (!isAdded)
                    {
                        columnList.Add(column);
                    }

                }
            }

            // Pooled columns come out of the grid here; the Clear below then empties it before the
            // rebuild.
            foreach (SortableGridViewColumn column in columnList)
            {
                gridView.Columns.Remove(column);
            }

            // The rebuild runs keys 0 to Count-1 in order, so the keys decide the final order. For
            // keys {0, 1, 2} all three columns come back in that order, while a key at or above
            // the entry count is not re-added.
            int CountColumn = sortedDictionary.Count;

            gridView.Columns.Clear();
            for (int i = 0; i < CountColumn; i++)
            {
                if (sortedDictionary.ContainsKey(i))
                    gridView.Columns.Add(sortedDictionary[i]);

            }

            // With no saved widths yet, the current width of each headed column is stored in grid
            // order, so position n in this list is the nth headed column.
            if (Properties.Settings.Default.ColumnHeaderSize.Count == 0)
            {
                foreach (var column in gridView.Columns)
                {
                    if (column.Header != null)
                    {
                        Properties.Settings.Default.ColumnHeaderSize.Add(column.Width);
                    }
                }
            }
            else
            {
                // Each column's position in the saved width list is its grid index minus the
                // header-less or skipped columns counted so far. Positions past the end or below
                // zero are skipped, and fixed-width columns (MinWidth equal to MaxWidth) keep
                // their width.
                ignoreIndex = 0;

                foreach (SortableGridViewColumn column in gridView.Columns)
                {
                    if (column.Header == null)
                    {
                        ignoreIndex++;
                        continue;
                    }

                    int index = gridView.Columns.IndexOf(column);
                    if (Properties.Settings.Default.ColumnHeaderSize.Count <= index - ignoreIndex)
                    {
                        ignoreIndex++;
                        continue;
                    }
                    if (index - ignoreIndex < 0)
                    {
                        ignoreIndex++;
                        continue;
                    }
                    bool isInvariable = false;

                    MinMaxWidthSupportGridViewColumn invariableColumn = column as MinMaxWidthSupportGridViewColumn;
                    if (invariableColumn != null && (invariableColumn.MinWidth == invariableColumn.MaxWidth))
                    {
                        isInvariable = true;
                    }

                    try
                    {
                        // The read adds nISMTPIndex to the position. If that index is out of range
                        // or the stored value is not a double, the catch reads again without the
                        // offset. Example: MTP, grid index 2 after one header-less column gives
                        // position 1 and reads entry 2; with only two entries it falls back to
                        // entry 1.
                        if (!isInvariable)
                            column.Width = (double)Properties.Settings.Default.ColumnHeaderSize[nISMTPIndex + index - ignoreIndex];
                    }
                    catch
                    {
                        if (!isInvariable)
                            column.Width = (double)Properties.Settings.Default.ColumnHeaderSize[index - ignoreIndex];
                    }
                    
                }
            }
           
        }

        /// <summary>
        /// Resets the saved headers to the defaults for the current mode, reorders the grid to
        /// match, records widths and applies the auto-fit widths. Any exception is swallowed, which
        /// can leave the grid partly rebuilt.
        /// </summary>
        private void InitializeColumn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Properties.Settings.Default.ColumnHeaders.Clear();
                Properties.Settings.Default.ColumnHeaderSize.Clear();

                string[] headers = null;

                if (connType == ConnectionMode.MTP)
                {

                    // Stored as literal resource key names, which GetHeaders later turns into
                    // display strings. The FileName and Image keys have no branch in GetHeaders,
                    // which adds those two itself at the front.
                    headers = new string[] {
                "Res.MNU_FileName"
                , "Res.MNU_PlayingTime"
                ,"Res.MNU_Resolution"
                , "Res.MNU_ShootingDate"
                , "Res.MNU_EditDate"
                , "Res.MNU_PodcastFileSize"
            };
                }
                else
                {

                    headers = new string[] {
                "Res.MNU_Image"
                , "Res.MNU_FileName"
                             , "Res.MNU_PlayingTime"
                    ,"Res.MNU_Resolution"
                , "Res.MNU_ShootingDate"
                , "Res.MNU_EditDate"
                , "Res.MNU_PodcastFileSize"
            };
                }
                foreach (string header in headers)
                {
                    Properties.Settings.Default.ColumnHeaders.Add(header);
                }                
                ArrayList columnHeaders = GetHeaders();
                Dictionary<int, SortableGridViewColumn> sortedDictionary = new Dictionary<int, SortableGridViewColumn>();
                GridView gridView = ui_listview.View as GridView;
                
                // Columns with an empty HeaderInfo are left where they are; headed columns missing
                // from the default list go to the pool.
                foreach (SortableGridViewColumn column in gridView.Columns)
                {
                    bool isAdded = false;
                    if (string.IsNullOrEmpty(column.HeaderInfo))
                    {
                        continue;
                    }

                    foreach (string headerInfo in columnHeaders)
                    {
                        if (column.HeaderInfo.Equals(headerInfo))
                        {
                            isAdded = true;
                            break;
                        }
                    }

                    if (!isAdded)
                    {
                        columnList.Add(column);
                    }
                }

                // Columns not in the defaults go to the hidden pool. The inner loop re-adds only
                // those whose header does appear, and these then leave the pool, so hidden
                // columns stay out.
                foreach (SortableGridViewColumn column in columnList)
                {
                    gridView.Columns.Remove(column);
                    string header = column.HeaderInfo;
                    foreach (string headerInfo in columnHeaders)
                    {
                        if (header.Equals(headerInfo))
                        {
                            gridView.Columns.Add(column);
                        }
                    }
                }
                columnList.RemoveAll(column => gridView.Columns.Contains(column));

                int ignoreIndex = 0;

                // Keys are built as in InitColumn, but a headed column whose header is not in the
                // list is skipped here and is not re-added by the rebuild below.
                foreach (SortableGridViewColumn column in gridView.Columns)
                {
                    if (column.Header == null)
                    {
                        int index = gridView.Columns.IndexOf(column);
                        sortedDictionary.Add(index, column);
                        ignoreIndex++;
                    }
                    else
                    {
                        string header = column.HeaderInfo;
                        int index = columnHeaders.IndexOf(header);
                        if (index < 0)
                            continue;
                        sortedDictionary.Add(index + ignoreIndex, column);
                    }
                }

                // Unlike InitColumn, the loop bound is the grid's column count, not the number of
                // dictionary entries.
                int CountColumn = gridView.Columns.Count;
                gridView.Columns.Clear();
                for (int i = 0; i < CountColumn; i++)
                {
                    if (sortedDictionary.ContainsKey(i))
                        gridView.Columns.Add(sortedDictionary[i]);
                }
                // The size list was cleared at the top, so this records the width of every headed
                // column before Autorow_Click changes them; the saved sizes therefore hold the
                // widths from before the auto-fit.
                if (Properties.Settings.Default.ColumnHeaderSize.Count == 0)
                {
                    foreach (var column in gridView.Columns)
                    {
                        if (column.Header != null)
                        {
                            Properties.Settings.Default.ColumnHeaderSize.Add(column.Width);
                        }
                    }
                }
                Autorow_Click(null, null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets fixed widths by header, with a different value for MTP in most cases. Example:
        /// FileName becomes 365 with MTP and 325 otherwise. The Image column is matched on Header
        /// and the others on HeaderInfo. A header without a branch here, such as EditDate, keeps
        /// its current width.
        /// </summary>
        private void Autorow_Click(object sender, RoutedEventArgs e)
        {
            GridView gridView = ui_listview.View as GridView;
            foreach (SortableGridViewColumn column in gridView.Columns)
            {
                if (!string.IsNullOrEmpty(column.HeaderInfo))
                {
                    if (column.Header.ToString() == Res.MNU_Image)
                    {
                        column.Width = 76;
                    }
                    else if (column.HeaderInfo == Res.MNU_FileName)
                    {
                        column.Width = connType == ConnectionMode.MTP ? 365 : 325;
                    }
                    else if (column.HeaderInfo == Res.MNU_PlayingTime)
                    {
                        column.Width = connType == ConnectionMode.MTP ? 70 : 70;
                    }
                    else if (column.HeaderInfo == Res.MNU_Title)
                    {
                        column.Width = connType == ConnectionMode.MTP ? 245 : 335;
                    }
                    else if (column.HeaderInfo == Res.MNU_CreateDate)
                    {
                        column.Width = connType == ConnectionMode.MTP ? 165 : 160;
                    }
                    else if (column.HeaderInfo == Res.MNU_ShootingDate)
                    {
                        column.Width = connType == ConnectionMode.MTP ? 165 : 160;
                    }
                    else if (column.HeaderInfo == Res.MNU_PodcastFileSize)
                    {
                        column.Width = connType == ConnectionMode.MTP ? 90 : 79;
                    }
                    else if (column.HeaderInfo == Res.MNU_Resolution)
                    {
                        column.Width = connType == ConnectionMode.MTP ? 90 : 75;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the ordering list used by InitColumn and InitializeColumn_Click. Saved keys with
        /// no branch here are dropped, so they never get a position and their columns end up in the
        /// pool.
        /// </summary>
        private ArrayList GetHeaders()
        {
            ArrayList headers = new ArrayList();
            if (connType == ConnectionMode.MTP)
            {
                headers.Add(Res.MNU_FileName);
            }
            else
            {
                headers.Add(Res.MNU_Image);
                headers.Add(Res.MNU_FileName);
            }
            foreach (var column in Properties.Settings.Default.ColumnHeaders)
            {
                if (column.ToString() == "Res.MNU_Rating")
                {
                    headers.Add(Res.MNU_Rating);
                }
                else if (column.ToString() == "Res.MNU_PlayingTime")
                {
                    headers.Add(Res.MNU_PlayingTime);
                }
                else if (column.ToString() == "Res.MNU_CreateDate")
                {
                    headers.Add(Res.MNU_CreateDate);
                }
                else if (column.ToString() == "Res.MNU_EditDate")
                {
                    headers.Add(Res.MNU_EditDate);
                }
                else if (column.ToString() == "Res.MNU_PodcastFileSize")
                {
                    headers.Add(Res.MNU_PodcastFileSize);
                }
                else if (column.ToString() == "Res.MNU_Resolution")
                {
                    headers.Add(Res.MNU_Resolution);
                }
                else if (column.ToString() == "Res.MSG_Tag")
                {
                    headers.Add(Res.MSG_Tag);
                }
                else if (column.ToString() == "Res.MNU_FileFormat")
                {
                    headers.Add(Res.MNU_FileFormat);
                }
                else if (column.ToString() == "Res.MNU_LastPlayDate")
                {
                    headers.Add(Res.MNU_LastPlayDate);
                }
                else if (column.ToString() == "Res.MNU_ShootingDate")
                {
                    headers.Add(Res.MNU_ShootingDate);
                }
            }
            return headers;
        }

        /// <summary>
        /// Reverse of the GetHeaders mapping, used to write keys into the saved header list. A
        /// header with no branch here, the Image header among them, falls through to the final
        /// return.
        /// </summary>
        private string GetResourceName(string strHeaderInfo)
        {
            if (strHeaderInfo == Res.MNU_FileName)
            {
                return "Res.MNU_FileName";
            }
            else if (strHeaderInfo == Res.MNU_Rating)
            {
                return "Res.MNU_Rating";
            }
            else if (strHeaderInfo == Res.MNU_PlayingTime)
            {
                return "Res.MNU_PlayingTime";
            }
            else if (strHeaderInfo == Res.MNU_CreateDate)
            {
                return "Res.MNU_CreateDate";
            }
            else if (strHeaderInfo == Res.MNU_EditDate)
            {
                return "Res.MNU_EditDate";
            }
            else if (strHeaderInfo == Res.MNU_PodcastFileSize)
            {
                return "Res.MNU_PodcastFileSize";
            }
            else if (strHeaderInfo == Res.MNU_Resolution)
            {
                return "Res.MNU_Resolution";
            }
            else if (strHeaderInfo == Res.MSG_Tag)
            {
                return "Res.MSG_Tag";
            }
            else if (strHeaderInfo == Res.MNU_FileFormat)
            {
                return "Res.MNU_FileFormat";
            }
            else if (strHeaderInfo == Res.MNU_LastPlayDate)
            {
                return "Res.MNU_LastPlayDate";
            }
            else if (strHeaderInfo == Res.MNU_ShootingDate)
            {
                return "Res.MNU_ShootingDate";
            }
            return "";
        }

        /// <summary>
        /// Reapplies the current view type so the style, radio state and sort or grouping match it
        /// again.
        /// </summary>
        private void OnApplyGroupingStyle(object sender, RoutedEventArgs e)
        {
            ChangeListType(ui_listview.CurrentViewType);
        }

        /// <summary>
        /// Mobile mode turns every request into GRID. GRID sets the list style and radios and
        /// queues a sort. THUMBNAIL sets the thumbnail style and radios, adds the group style and
        /// regroups. Other view types change nothing here.
        /// </summary>
        public void ChangeListType(ViewType listViewKind)
        {
            if (this.bMobileMode == true)
            {
                listViewKind = ViewType.GRID;
            }

            if (listViewKind == ViewType.GRID)
            {
                Style listViewStyle = this.FindResource("stl_VideoListStyle") as Style;
                if (listViewStyle != null)
                {
                    ui_listview.Style = listViewStyle;
                }
                ui_rdbThumbnail.IsChecked = false;
                if(ui_rdbList.IsChecked == false)
                {
                    ui_rdbList.IsChecked = true;
                }

                // Queued at ContextIdle so the sort runs after the new style has been applied and
                // laid out; it uses the sort state last saved in grid mode.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() =>
                {
                    ui_listview.Sort(ListSortType, ui_listview);
                }));
            }
            else if (listViewKind == ViewType.THUMBNAIL)
            {
                Style thumbnailStyle = this.FindResource("stl_VideoThumbnail") as Style;
                if (thumbnailStyle != null)
                {
                    ui_listview.Style = thumbnailStyle;
                }
                if(ui_rdbThumbnail.IsChecked == false)
                {
                    ui_rdbThumbnail.IsChecked = true;
                }
                ui_rdbList.IsChecked = false;

                // The group style is added before ChangeGroupDescription fills in the groups, so
                // groups have a style as soon as they exist.
                GroupStyle tile = this.FindResource("groupStyle_Thumbnail") as GroupStyle;
                if (tile != null)
                {
                    ui_listview.GroupStyle.Add(tile);
                }
                ChangeGroupDescription();

            }
        }
        /// <summary>
        /// 그룹 묶기 컨버터
        /// </summary>
        public GroupingTypeToDayConverter _DayConverter = new GroupingTypeToDayConverter();
        /// <summary>
        /// These converter instances are reused by every PropertyGroupDescription that
        /// ChangeGroupDescription creates; the public fields and read-only properties return the
        /// same objects.
        /// </summary>
        public GroupingTypeToDayConverter DayConverter
        {
            get
            {
                return _DayConverter;
            }
        }

        public GroupingTypeToMonthConverter _MonthConverter = new GroupingTypeToMonthConverter();
        public GroupingTypeToMonthConverter MonthConverter
        {
            get
            {
                return _MonthConverter;
            }
        }

        public GroupingTypeToYearConverter _YearConverter = new GroupingTypeToYearConverter();
        public GroupingTypeToYearConverter YearConverter
        {
            get
            {
                return _YearConverter;
            }
        }

        public GroupingTypeToFolderConverter _FolderConverter = new GroupingTypeToFolderConverter();
        public GroupingTypeToFolderConverter FolderConverter
        {
            get
            {
                return _FolderConverter;
            }
        }

        /// <summary>
        /// Only the thumbnail view is grouped. Changes to the groupingSource view are made inside
        /// DeferRefresh, so it refreshes once when the block ends. Day, Month and Year group
        /// DatePictured through their converter, Folder groups FilePath, and None or any other
        /// value falls back to Day. Each grouping sorts the same property by SortType, and the
        /// matching radio is checked.
        /// </summary>
        private void ChangeGroupDescription()
        {
            if (this.ui_listview.CurrentViewType != ViewType.THUMBNAIL)
            {
                return;
            }
            CollectionViewSource collection = this.FindResource("groupingSource") as CollectionViewSource;

            if(this.ui_listview.Items != null)
            {
                using (collection.DeferRefresh())
                {
                    collection.GroupDescriptions.Clear();
                    collection.SortDescriptions.Clear();

                    ui_rdbDate.IsChecked = false;
                    ui_rdbMonth.IsChecked = false;
                    ui_rdbYear.IsChecked = false;
                    ui_rdbFolder.IsChecked = false;
                    if (this.GroupingType == VideoGroupingKind.Day)
                    {
                        collection.GroupDescriptions.Add(new PropertyGroupDescription("DatePictured", this.DayConverter));
                        collection.SortDescriptions.Add(new SortDescription("DatePictured", this.SortType));
                        ui_rdbDate.IsChecked = true;
                    }
                    else if (this.GroupingType == VideoGroupingKind.Month)
                    {
                        collection.GroupDescriptions.Add(new PropertyGroupDescription("DatePictured", this.MonthConverter));
                        collection.SortDescriptions.Add(new SortDescription("DatePictured", this.SortType));
                        ui_rdbMonth.IsChecked = true;
                    }
                    else if (this.GroupingType == VideoGroupingKind.Year)
                    {
                        collection.GroupDescriptions.Add(new PropertyGroupDescription("DatePictured", this.YearConverter));
                        collection.SortDescriptions.Add(new SortDescription("DatePictured", this.SortType));
                        ui_rdbYear.IsChecked = true;
                    }
                    else if (this.GroupingType == VideoGroupingKind.Folder)
                    {
                        collection.GroupDescriptions.Add(new PropertyGroupDescription("FilePath", this.FolderConverter));
                        collection.SortDescriptions.Add(new SortDescription("FilePath", this.SortType));
                        ui_rdbFolder.IsChecked = true;
                    }
                    else
                    {
                        collection.GroupDescriptions.Add(new PropertyGroupDescription("DatePictured", this.DayConverter));
                        collection.SortDescriptions.Add(new SortDescription("DatePictured", this.SortType));
                        ui_rdbDate.IsChecked = true;
                    }
                }
                // Runs after the deferred refresh has been applied, so it works on the regrouped
                // items.
                ui_listview.CreateGroupTilePanelDragAdorner();

            }
        }

        /// <summary>
        /// Example: a 600-wide tab area and a 400-wide slider panel leave 200, more than the
        /// threshold, so the panel stays visible. A collapsed panel reports an actual width of 0,
        /// so the whole tab width then counts as free.
        /// </summary>
        private void ui_brdTabArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SavebrdTabAreaWidth = ui_brdTabArea.ActualWidth;
            SaveTabAreardbGridWidth = ui_scale_sliderDockPanel.ActualWidth;

            EmptyArea = SavebrdTabAreaWidth - SaveTabAreardbGridWidth;

            if (EmptyArea > Savescale_sliderWidth)
            {
                this.ui_scale_sliderDockPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.ui_scale_sliderDockPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Keeps the panel only while it is at least the threshold minus 0.2 wide; for example
        /// 147.9 is enough, but a panel squeezed to 140 is collapsed.
        /// </summary>
        private void ui_scale_sliderGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ui_scale_sliderDockPanel.ActualWidth >= (Savescale_sliderWidth - 0.2))
            {
                this.ui_scale_sliderDockPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.ui_scale_sliderDockPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// An empty sort name is ignored, though a null one passes. The sort is stored only in grid
        /// mode, because thumbnail mode sorts through the grouping descriptions instead.
        /// </summary>
        private void ui_lsvList_SortChangedEvent(object sender, SortableListView.SortMember s)
        {
           
            if ((s.SortName != null) && (s.SortName.Length <= 0))
            {                
                return;
            }

            if (ui_listview.CurrentViewType == ViewType.GRID)
            {
                ListSortType = s;
            }
        }

        /// <summary>
        /// Snaps the slider to the middle of its range. Example: minimum 0 and maximum 200 give
        /// middle 100 and delta 8, so any value strictly between 92 and 108 becomes 100. Setting
        /// 100 again raises no further change, so the snap does not loop.
        /// </summary>
        private void ui_scale_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double middle = 0;
            double errorDelta = 0;
            Slider slider = e.Source as Slider;
            if (slider != null)
            {
                middle = (slider.Minimum + slider.Maximum) / 2;
                errorDelta = middle * 0.08;

                if ((e.NewValue < middle + errorDelta) && (e.NewValue > middle - errorDelta))
                {
                    slider.Value = middle;
                }
            }
        }
        /// <summary>
        /// Set true when the pointer enters a group border that holds a group checkbox, and set
        /// false by a left-button release on the border just before that checkbox is toggled;
        /// GroupCheckBox_Unchecked reads it.
        /// </summary>
        private bool IsGroupStyleBorderMouseEnter = false;
        /// <summary>
        /// Looks only in the first Grid inside the border's DockPanel and stops there even without
        /// a checkbox. Negating a nullable bool leaves null as null, so an indeterminate box is not
        /// toggled.
        /// </summary>
        private void GroupStyleBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CheckBox checkBox = null;
            Border border = sender as Border;
            if (border != null)
            {
                DockPanel dockPanel = border.Child as DockPanel;
                if (dockPanel != null)
                {
                    foreach (UIElement child in dockPanel.Children)
                    {
                        Grid topGrid = child as Grid;
                        if (topGrid != null)
                        {
                            foreach (UIElement topGridInChild in topGrid.Children)
                            {
                                CheckBox findCheckBox = topGridInChild as CheckBox;
                                if (findCheckBox != null)
                                {
                                    checkBox = findCheckBox;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            if (checkBox != null)
            {
                IsGroupStyleBorderMouseEnter = false;
                checkBox.IsChecked = !checkBox.IsChecked;
            }

        }

        /// <summary>
        /// A right-button release on a group border clears the view model's single and multiple
        /// selection.
        /// </summary>
        private void GroupStyleBorder_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DeviceVideoVM viewModel = this.DataContext as DeviceVideoVM;
            if (viewModel != null)
            {
                viewModel.SelectedItem = null;
                viewModel.SelectedItems.Clear();
            }
        }

        /// <summary>
        /// Uses the same search as the left-button handler and raises the flag only when the
        /// checkbox's DataContext is a CollectionViewGroup.
        /// </summary>
        private void GroupStyleBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            CheckBox checkBox = null;
            CollectionViewGroup collectionViewGroup = null;
            Border border = sender as Border;
            if(border!=null)
            {
                DockPanel dockPanel = border.Child as DockPanel;
                if(dockPanel != null)
                {
                    foreach(UIElement child in dockPanel.Children)
                    {
                        Grid topGrid = child as Grid;
                        if(topGrid != null)
                        {
                            foreach(UIElement topGridInChild in topGrid.Children)
                            {
                                CheckBox findCheckBox = topGridInChild as CheckBox;
                                if(findCheckBox != null)
                                {
                                    checkBox = findCheckBox;
                                    collectionViewGroup = findCheckBox.DataContext as CollectionViewGroup;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            if(checkBox != null && collectionViewGroup != null)
            {
                IsGroupStyleBorderMouseEnter = true;
            }
            
        }

        /// <summary>
        /// Checking a group box selects every item in that group. Unless exactly Ctrl or exactly
        /// Shift is held, the old selection is cleared first; Ctrl+Shift together also clears.
        /// Items whose containers have not been generated get no check mark. A non-DataRowView item
        /// throws, which is logged, and items added before that stay selected.
        /// </summary>
        private void GroupCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = e.Source as CheckBox;
            if (checkBox != null)
            {
                CollectionViewGroup collectionViewGroup = checkBox.DataContext as CollectionViewGroup;
                if (collectionViewGroup != null)
                {
                    if ((Keyboard.Modifiers != ModifierKeys.Control) && (Keyboard.Modifiers != ModifierKeys.Shift))
                    {
                        ui_listview.SelectedItems.Clear();
                    }

                    try
                    {
                        foreach(DataRowView item in collectionViewGroup.Items)
                        {
                            ui_listview.SelectedItems.Add(item);
                            MultiDragListViewItem container = ui_listview.ItemContainerGenerator.ContainerFromItem(item) as MultiDragListViewItem;
                            if(container != null)
                            {
                                container.IsItemChecked = true;
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        EvvinorLogger.Log("GroupCheckBox_Checked : " + ex.ToString());
                    }
                }
            }
        }

        private void GroupCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = e.Source as CheckBox;
            if (checkBox != null)
            {
                CollectionViewGroup collectionViewGroup = checkBox.DataContext as CollectionViewGroup;
                if (collectionViewGroup != null)
                {
                    // With no modifier keys, a selection larger than the group and the flag
                    // cleared by a left-button release on the border, unchecking does not
                    // deselect. Instead it narrows the selection to this group. Example: a 3-item
                    // group with 10 items selected ends with only those 3 selected and the box
                    // checked again.
                    if (0 == (int)(Keyboard.Modifiers) && ui_listview.SelectedItems.Count > collectionViewGroup.ItemCount && IsGroupStyleBorderMouseEnter == false)
                    {
                        ui_listview.SelectedItems.Clear();
                        foreach (DataRowView item in collectionViewGroup.Items)
                        {
                            ui_listview.SelectedItems.Add(item);
                            // Setting IsChecked raises Checked and re-enters
                            // GroupCheckBox_Checked. With no modifier keys held, that handler
                            // clears the selection and adds the group's items.
                            checkBox.IsChecked = true;
                            MultiDragListViewItem container = ui_listview.ItemContainerGenerator.ContainerFromItem(item) as MultiDragListViewItem;
                            if (container != null)
                            {
                                container.IsItemChecked = true;
                            }
                        }
                    }
                    else
                    {
                        // Otherwise only this group's items leave the selection and lose their
                        // check marks; items selected in other groups stay.
                        foreach (DataRowView item in collectionViewGroup.Items)
                        {
                            ui_listview.SelectedItems.Remove(item);
                            MultiDragListViewItem container = ui_listview.ItemContainerGenerator.ContainerFromItem(item) as MultiDragListViewItem;
                            if (container != null)
                            {
                                container.IsItemChecked = false;
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Each memory radio handler clears all ten buttons first, then checks its own pair in both
        /// toolbars, so only one memory type shows as chosen.
        /// </summary>
        private void ui_rdb_Total_Click(object sender, RoutedEventArgs e)
        {
            InitialRadioBtn();
            this.ui_rdb_Total.IsChecked = true;
            this.th_ui_rdb_Total.IsChecked = true;
        }

        private void ui_rdb_Internal_Click(object sender, RoutedEventArgs e)
        {
            InitialRadioBtn();
            this.ui_rdb_Internal.IsChecked = true;
            this.th_ui_rdb_Internal.IsChecked = true;
        }


        private void ui_rdb_Internal_2_Click(object sender, RoutedEventArgs e)
        {
            InitialRadioBtn();
            this.ui_rdb_Internal_2.IsChecked = true;
            this.th_ui_rdb_Internal_2.IsChecked = true;
        }

        private void ui_rdb_Internal_3_Click(object sender, RoutedEventArgs e)
        {
            InitialRadioBtn();
            this.ui_rdb_Internal_3.IsChecked = true;
            this.th_ui_rdb_Internal_3.IsChecked = true;
        }

        private void ui_rdb_external_1_Click(object sender, RoutedEventArgs e)
        {
            InitialRadioBtn();
            this.ui_rdb_external_1.IsChecked = true;
            this.th_ui_rdb_external_1.IsChecked = true;
        }

        /// <summary>
        /// Unchecks the ui_ and th_ button for all five memory types.
        /// </summary>
        private void InitialRadioBtn()
        {
            this.ui_rdb_Total.IsChecked = false;
            this.th_ui_rdb_Total.IsChecked = false;
            this.ui_rdb_Internal.IsChecked = false;
            this.th_ui_rdb_Internal.IsChecked = false;
            this.ui_rdb_Internal_2.IsChecked = false;
            this.th_ui_rdb_Internal_2.IsChecked = false;
            this.ui_rdb_Internal_3.IsChecked = false;
            this.th_ui_rdb_Internal_3.IsChecked = false;
            this.ui_rdb_external_1.IsChecked = false;
            this.th_ui_rdb_external_1.IsChecked = false;
        }
    }
}
