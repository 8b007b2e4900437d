// Stand-in for the host program's UI control library: a ListView sorted by clicking its column headers.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Evvinor.UI.Controls
{
    public class SortableListView : ListView
    {
        public struct SortMember
        {
            public ListSortDirection SortDirection { get; set; }
            public string SortName { get; set; }
            public SortKind SortLevel { get; set; }
            public List<string> BaseSortList { get; set; }
        }

        public delegate void SortChangedEventHandler(object sender, SortMember sortMember);

        public event SortChangedEventHandler SortChangedEvent;

        private SortMember _currentSort;

        public SortableListView()
        {
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
        }

        public void Sort(SortMember sortMember, ListView listView)
        {
            if (listView == null)
            {
                return;
            }

            using (listView.Items.DeferRefresh())
            {
                SortDescriptionCollection descriptions = listView.Items.SortDescriptions;
                descriptions.Clear();
                if (!string.IsNullOrEmpty(sortMember.SortName))
                {
                    descriptions.Add(new SortDescription(sortMember.SortName, sortMember.SortDirection));
                }
                if (sortMember.BaseSortList != null)
                {
                    foreach (string name in sortMember.BaseSortList)
                    {
                        if (!string.IsNullOrEmpty(name) && name != sortMember.SortName)
                        {
                            descriptions.Add(new SortDescription(name, ListSortDirection.Ascending));
                        }
                    }
                }
            }
            _currentSort = sortMember;
        }

        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Role == GridViewColumnHeaderRole.Padding || header.Column == null)
            {
                return;
            }
            Binding binding = header.Column.DisplayMemberBinding as Binding;
            if (binding == null || binding.Path == null || string.IsNullOrEmpty(binding.Path.Path))
            {
                return;
            }

            string sortName = binding.Path.Path;
            SortMember member = new SortMember();
            member.SortName = sortName;
            member.SortLevel = SortKind.First;
            member.BaseSortList = _currentSort.BaseSortList;
            member.SortDirection = ListSortDirection.Ascending;
            if (sortName == _currentSort.SortName && _currentSort.SortDirection == ListSortDirection.Ascending)
            {
                member.SortDirection = ListSortDirection.Descending;
            }

            Sort(member, this);
            SortChangedEventHandler handler = SortChangedEvent;
            if (handler != null)
            {
                handler(this, member);
            }
        }
    }
}
