using System;
using System.Collections;
using System.Windows.Forms;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// Sorts a ListView by the column whose header is clicked, comparing with the sort type given
	/// for that column; a second click on the same column reverses the order.
	/// </summary>
	public class ListViewSortManager
	{
		private ListView listView;
		private Type[] sortTypes;
		private int sortColumn = -1;
		private bool ascending = true;

		public ListViewSortManager(ListView listView, Type[] sortTypes)
		{
			this.listView = listView;
			this.sortTypes = sortTypes;
			listView.ColumnClick += new ColumnClickEventHandler(listView_ColumnClick);
		}

		private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ascending = e.Column == sortColumn ? !ascending : true;
			sortColumn = e.Column;
			listView.ListViewItemSorter = (IComparer)Activator.CreateInstance(sortTypes[e.Column], new object[] { e.Column, ascending });
			listView.Sort();
		}
	}

	/// <summary>
	/// Compares two rows by the text of one column.
	/// </summary>
	public class ListViewTextSort : IComparer
	{
		private int column;
		private bool ascending;

		public ListViewTextSort(int column, bool ascending)
		{
			this.column = column;
			this.ascending = ascending;
		}

		public int Compare(object x, object y)
		{
			int result = Compare(((ListViewItem)x).SubItems[column].Text, ((ListViewItem)y).SubItems[column].Text);
			return ascending ? result : -result;
		}

		protected virtual int Compare(string x, string y)
		{
			return String.Compare(x, y);
		}
	}

	/// <summary>
	/// Compares two rows by the whole number in one column.
	/// </summary>
	public class ListViewInt32Sort : ListViewTextSort
	{
		public ListViewInt32Sort(int column, bool ascending) : base(column, ascending)
		{
		}

		protected override int Compare(string x, string y)
		{
			return Int32.Parse(x).CompareTo(Int32.Parse(y));
		}
	}

	/// <summary>
	/// Compares two rows by the number in one column.
	/// </summary>
	public class ListViewDoubleSort : ListViewTextSort
	{
		public ListViewDoubleSort(int column, bool ascending) : base(column, ascending)
		{
		}

		protected override int Compare(string x, string y)
		{
			return Double.Parse(x).CompareTo(Double.Parse(y));
		}
	}
}
