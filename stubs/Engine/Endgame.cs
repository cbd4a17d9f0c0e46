// Stand-in for Endgame's ListView (a list control for Unity UI): the members NotificationList and
// FirstScene call. Activating an item selects it and raises ItemActivate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Endgame
{
    public class ColumnHeader
    {
        public string Text;
        public int Width;
    }

    public class ListViewItem
    {
        public string Text;
        public object Tag;
        public long DriverID;
        public long NotificationID;
        public int Paid;
        public long TripStatusID;
        public bool Selected;
        public ListViewItem(string text) { Text = text; }
    }

    public class ListViewItemCollection : List<ListViewItem>
    {
        public void Add(string text) { Add(new ListViewItem(text)); }
    }

    public class ListView : Behaviour
    {
        public readonly ListViewItemCollection Items = new ListViewItemCollection();
        public readonly List<ColumnHeader> Columns = new List<ColumnHeader>();
        public event EventHandler ItemActivate;

        public List<ListViewItem> SelectedItems { get { return Items.FindAll(i => i.Selected); } }

        public void SuspendLayout() { }
        public void ResumeLayout() { }

        /// <summary>What a click on a row does: selects that item alone and raises ItemActivate.</summary>
        public void Activate(int index)
        {
            foreach (ListViewItem item in Items) item.Selected = false;
            Items[index].Selected = true;
            ItemActivate?.Invoke(this, EventArgs.Empty);
        }
    }
}
