/*
 * Checks PhidgetManager and PhidgetManagerSkin against devices published on a live server. The
 * device list follows each attached entry turning true, turning false or being removed. Attach and
 * detach events carry the device's name and serial number. The skin shows one row per device, with
 * an icon, a fading highlight and numeric column sorting. Manager events arrive from the
 * connection's thread, so they are recorded as strings under a lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MeldaRel.SharedPhidgets.Tests
{
	public class PhidgetManagerTests : ServerTest
	{
		private readonly List<string> events = new List<string>();

		private PhidgetManager NewManager()
		{
			PhidgetManager manager = new PhidgetManager();
			container.Add(manager);
			manager.Enabled = true;
			manager.Attach += delegate(object sender, PhidgetManagerEventArgs e) { lock (events) events.Add("attach " + e.PhidgetDevice.Name + " " + e.PhidgetDevice.SerialNumber); };
			manager.Detach += delegate(object sender, PhidgetManagerEventArgs e) { lock (events) events.Add("detach " + e.PhidgetDevice.Name + " " + e.PhidgetDevice.SerialNumber); };
			return manager;
		}

		private bool Saw(string e)
		{
			lock (events)
				return events.Contains(e);
		}

		private static string[] Serials(PhidgetManager manager)
		{
			// Devices are turned into "name serial" strings so they can be compared as plain
			// arrays.
			return manager.Devices.Cast<PhidgetDevice>().Select(d => d.Name + " " + d.SerialNumber).ToArray();
		}

		[Fact]
		public void APublishedDeviceAttachesAndDetachesWhenAttachedGoesFalseOrIsRemoved()
		{
			Connect();
			PhidgetManager manager = NewManager();
			// A manager that is not enabled tracks the devices but raises nothing.
			manager.Enabled = false;
			server.Set(LCD + "attached", true);
			WaitFor(() => Serials(manager).Length == 1, "the LCD in the list");
			server.Set(LCD + "attached", false);
			WaitFor(() => Serials(manager).Length == 0, "the LCD to leave the list");
			manager.Enabled = true;
			// The version is published before attached, so the device already carries 1.5 when its
			// attach is raised.
			server.Set(KIT + "version", 1.5f);
			server.Set(KIT + "attached", true);
			WaitFor(() => Saw("attach phidgetinterfacekit 12345"), "the attach");
			PhidgetDevice device = manager.Devices.Cast<PhidgetDevice>().Single();
			Assert.True(device.Attached);
			Assert.Equal(1.5f, device.Version);

			server.Set(KIT + "attached", false);
			WaitFor(() => Saw("detach phidgetinterfacekit 12345"), "the detach");
			// A detached device leaves the Devices list at once, rather than only clearing its
			// Attached flag.
			Assert.Empty(Serials(manager));

			server.Set(READER + "attached", true);
			WaitFor(() => Saw("attach phidgetrfid 23456"), "the reader");
			server.Remove(READER + "attached");
			WaitFor(() => Saw("detach phidgetrfid 23456"), "the removal");
			Assert.Empty(Serials(manager));
			// The LCD came and went while the manager was disabled, so it raised no event at all.
			Assert.DoesNotContain(events, e => e.Contains("phidgettextlcd"));
		}

		[Fact]
		public void DevicesPublishedBeforeTheManagerAreTrackedAndClosingDetachesThem()
		{
			server.Set(KIT + "attached", true);
			server.Set(LCD + "attached", true);
			Connect();
			PhidgetManager manager = NewManager();
			// Devices from the first dump are listed as soon as the manager is made; their order
			// is not fixed, so it is sorted.
			Assert.Equal(new[] { "phidgetinterfacekit 12345", "phidgettextlcd 34567" }, Serials(manager).OrderBy(s => s).ToArray());

			connectionManager.closeConnection();
			WaitFor(() => Saw("detach phidgettextlcd 34567"), "the detach on close");
			// The test waits only for the LCD's detach and expects the kit's detach to have been
			// raised by then.
			Assert.True(Saw("detach phidgetinterfacekit 12345"));
			Assert.Empty(Serials(manager));
		}

		[Fact]
		public void TheSkinShowsOneRowForEachDeviceAndUpdatesItOnAttachAndDetach()
		{
			server.Set(KIT + "location", "Lab bench");
			server.Set(KIT + "attached", true);
			server.Set(READER + "attached", false);
			PhidgetManagerSkin skin = Show(new PhidgetManagerSkin());
			FadingListView list = skin.getListView();
			Connect();
			// Both the attached kit and the detached reader get a row.
			WaitFor(() => list.Items.Count == 2, "a row for each device");
			Func<string, ListViewItem> row = type => list.Items.Cast<ListViewItem>().Single(i => i.Text == type);
			// A device first seen detached gets the red icon.
			Assert.Equal("False", row("phidgetrfid").SubItems[2].Text);
			Assert.Equal(0, row("phidgetrfid").ImageIndex);
			ListViewItem kit = row("phidgetinterfacekit");
			// The row lists the type, the serial, the attached state, "0", the published location
			// and two empty cells; image 1 is the attached icon and image 0 the detached one.
			Assert.Equal(new[] { "phidgetinterfacekit", "12345", "True", "0", "Lab bench", "", "" },
				kit.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray());
			Assert.Equal(1, kit.ImageIndex);
			// Highlighted in green, which fades towards the list's colour.
			Assert.True(kit.BackColor.G > kit.BackColor.R);

			server.Set(KIT + "attached", false);
			// Detaching keeps the same row but turns its highlight red and its icon back to 0.
			WaitFor(() => kit.BackColor.R > kit.BackColor.G, "the red highlight");
			Assert.Equal(0, kit.ImageIndex);
			Assert.Equal("False", kit.SubItems[2].Text);

			server.Set(KIT + "attached", true);
			WaitFor(() => kit.SubItems[2].Text == "True", "the attach");
			// Reattaching updates the existing row rather than adding a second one.
			Assert.Equal(2, list.Items.Count);
			Assert.Equal(1, kit.ImageIndex);
		}

		[Fact]
		public void AHighlightedRowFadesBackToTheListColour()
		{
			Connect();
			PhidgetManagerSkin skin = Show(new PhidgetManagerSkin());
			FadingListView list = skin.getListView();
			// A fading time of 1 makes the fade short enough to watch it end within the test.
			list.FadingTime = 1;
			server.Set(KIT + "attached", true);
			WaitFor(() => list.Items.Count == 1, "the row");
			Assert.Equal(Color.Green, list.Items[0].BackColor);
			WaitFor(() => list.Items[0].BackColor != Color.Green, "the fade to start");
			// Partway through the fade, the row's colour is neither green nor the list's colour.
			Assert.NotEqual(list.BackColor, list.Items[0].BackColor);
			WaitFor(() => list.Items[0].BackColor == list.BackColor, "the fade to end");
		}

		[Fact]
		public void AColumnSortsByNumberAndASecondClickReverses()
		{
			// Serials whose text order (10, 100, 9) differs from their number order show whether
			// column 1 is sorted as numbers.
			server.Set("/sharedphidgets/phidgetrfid/9/attached", true);
			server.Set("/sharedphidgets/phidgetrfid/10/attached", true);
			server.Set("/sharedphidgets/phidgetrfid/100/attached", true);
			Connect();
			PhidgetManagerSkin skin = Show(new PhidgetManagerSkin());
			FadingListView list = skin.getListView();
			Func<string[]> serials = () => list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();

			// OnColumnClick is called as a header click would call it; the second click on the
			// same column reverses the order.
			Call(list, typeof(ListView), "OnColumnClick", new ColumnClickEventArgs(1));
			Assert.Equal(new[] { "9", "10", "100" }, serials());
			Call(list, typeof(ListView), "OnColumnClick", new ColumnClickEventArgs(1));
			Assert.Equal(new[] { "100", "10", "9" }, serials());
		}
	}
}
