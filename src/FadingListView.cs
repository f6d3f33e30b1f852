/*
 * Keeps a list view whose rows flash a colour when added, attached or detached and then blend back
 * to the list's background. Each public method moves to the UI thread with Invoke before calling
 * fade. fade records the row's start colour and start time and starts the timer. Every 100 ms the
 * tick blends each recorded row toward BackColor, drops rows whose time is up, and stops the timer
 * once none remain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// A ListView that highlights a row that is added, attached or detached, and fades it back to
	/// the list's own colour over FadingTime seconds. Its methods may be called from any thread.
	/// </summary>
	public class FadingListView : ListView
	{
		private Color addColor = Color.Green;
		private Color changeColor = Color.Green;
		private Color deleteColor = Color.Red;
		private int fadingTime = 10;
		/// <summary>
		/// Both dictionaries hold the same keys: a row is in one exactly when it is in the other.
		/// </summary>
		private Dictionary<ListViewItem, Color> fadingColors = new Dictionary<ListViewItem, Color>();
		private Dictionary<ListViewItem, DateTime> fadingStarts = new Dictionary<ListViewItem, DateTime>();
		private Timer timerFade = new Timer();

		private delegate void ItemDelegate(ListViewItem item);

		public FadingListView()
		{
			timerFade.Interval = 100;
			timerFade.Tick += new EventHandler(timerFade_Tick);
		}

		public Color AddColor
		{
			get { return addColor; }
			set { addColor = value; }
		}

		public Color ChangeColor
		{
			get { return changeColor; }
			set { changeColor = value; }
		}

		public Color DeleteColor
		{
			get { return deleteColor; }
			set { deleteColor = value; }
		}

		/// <summary>
		/// Seconds that a highlighted row takes to fade.
		/// </summary>
		public int FadingTime
		{
			get { return fadingTime; }
			set { fadingTime = value; }
		}

		public void AddItem(ListViewItem item)
		{
			if (InvokeRequired)
			{
				Invoke(new ItemDelegate(AddItem), new object[] { item });
				return;
			}
			Items.Add(item);
			fade(item, addColor);
		}

		public void ChangeItemAttach(ListViewItem item)
		{
			if (InvokeRequired)
			{
				Invoke(new ItemDelegate(ChangeItemAttach), new object[] { item });
				return;
			}
			fade(item, changeColor);
		}

		public void ChangeItemDetach(ListViewItem item)
		{
			if (InvokeRequired)
			{
				Invoke(new ItemDelegate(ChangeItemDetach), new object[] { item });
				return;
			}
			fade(item, deleteColor);
		}

		private void fade(ListViewItem item, Color color)
		{
			item.BackColor = color;
			fadingColors[item] = color;
			// Highlighting a row that is still fading restarts its clock with the new colour.
			fadingStarts[item] = DateTime.Now;
			timerFade.Enabled = true;
		}

		private void timerFade_Tick(object sender, EventArgs e)
		{
			// The keys are copied first because rows are removed from both dictionaries inside the
			// loop.
			foreach (ListViewItem item in new List<ListViewItem>(fadingColors.Keys))
			{
				double done = (DateTime.Now - fadingStarts[item]).TotalSeconds / fadingTime;
				if (done >= 1)
				{
					item.BackColor = BackColor;
					fadingColors.Remove(item);
					fadingStarts.Remove(item);
					continue;
				}
				Color from = fadingColors[item];
				// This is a linear blend by the fraction done: going from Color.Green (0,128,0) to
				// a white background, done 0.5 gives (127,191,127).
				item.BackColor = Color.FromArgb(
					(int)(from.R + (BackColor.R - from.R) * done),
					(int)(from.G + (BackColor.G - from.G) * done),
					(int)(from.B + (BackColor.B - from.B) * done));
			}
			timerFade.Enabled = fadingColors.Count > 0;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				timerFade.Dispose();
			base.Dispose(disposing);
		}
	}
}
