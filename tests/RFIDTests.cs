/*
 * These xUnit tests drive the RFID component and its skins against a SharedDictionaryServer, which
 * stands in for the device side. Each test publishes a reader under READER, connects, and then
 * changes the server's entries. It checks the attach, tag and output events that RFID raises, and
 * the writes it sends back through Written. The skin tests show controls on this thread and read
 * their private fields by reflection. WaitFor pumps messages until each result appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MeldaRel.SharedPhidgets.Tests
{
	public class RFIDTests : ServerTest
	{
		/// <summary>
		/// Every handler that NewReader hooks appends one text line here, in the order the events
		/// arrive, so a whole test can compare the sequence with one array.
		/// </summary>
		private readonly List<string> events = new List<string>();

		private RFID NewReader()
		{
			RFID rfid = new RFID(container);
			rfid.Attach += delegate { Add("attach"); };
			rfid.Detach += delegate { Add("detach"); };
			rfid.Tag += delegate(object sender, RFIDTagEventArgs e) { Add("tag " + e.Tag); };
			rfid.OutputChange += delegate(object sender, BitStateChangeEventArgs e) { Add("output " + e.Index + " " + e.State); };
			return rfid;
		}

		private void Add(string e)
		{
			// Handlers may run on whatever thread raises them while the test reads through Events,
			// so both sides lock the list.
			lock (events)
				events.Add(e);
		}

		private string[] Events()
		{
			lock (events)
				return events.ToArray();
		}

		[Fact]
		public void AReaderAttachesReportsTagsAndOutputsAndDetaches()
		{
			// The reader is published detached and then set attached, so the attach comes from a
			// change rather than from the first read.
			PublishReader(false);
			Connect();
			RFID rfid = NewReader();
			server.Set(READER + "attached", true);
			WaitFor(() => rfid.Attached, "the attach");
			Assert.Equal(4, rfid.Outputs.Count);
			// PublishReader sets only output 3 to true, and the component must take that state on
			// attach.
			Assert.True(rfid.Outputs[3].State);

			server.Set(READER + "tag", "0102");
			// An empty tag raises no tag event, yet it lets the same tag 0102 that follows raise
			// again.
			server.Set(READER + "tag", "");
			server.Set(READER + "tag", "0102");
			server.Set(READER + "output/1", true);
			WaitFor(() => Events().Contains("output 1 True"), "the output change");
			Assert.Equal(new[] { "attach", "tag 0102", "tag 0102", "output 1 True" }, Events());

			// Setting an output's State is expected to write it to the server at output/2.
			rfid.Outputs[2].State = true;
			WaitFor(() => true.Equals(Written(READER + "output/2")), "the output write");

			server.Set(READER + "attached", false);
			WaitFor(() => !rfid.Attached, "the detach");
			server.Set(READER + "attached", true);
			WaitFor(() => rfid.Attached, "the attach");
			// Removing the attached entry counts as a detach, just as setting it false does.
			server.Remove(READER + "attached");
			WaitFor(() => !rfid.Attached, "the detach on removal");
		}

		[Fact]
		public void WithADelayTheSameTagRepeatsOnlyAfterTheDelayWhileAnotherTagRaisesAtOnce()
		{
			PublishReader(true);
			Connect();
			RFID rfid = NewReader();
			Assert.True(rfid.Attached);
			rfid.UseDelayTime = true;
			// With a 0.5 second delay, a repeated tag inside the delay is dropped, while a
			// different tag is raised at once: A, A, B, B gives just A and B.
			rfid.DelayTime = 0.5f;
			server.Set(READER + "tag", "A");
			server.Set(READER + "tag", "A");
			server.Set(READER + "tag", "B");
			server.Set(READER + "tag", "B");
			WaitFor(() => Events().Length == 2, "the tags");
			// Waiting 600 ms passes the 500 ms delay, so the next B is raised again.
			Thread.Sleep(600);
			server.Set(READER + "tag", "B");
			WaitFor(() => Events().Length == 3, "the repeat after the delay");
			Assert.Equal(new[] { "tag A", "tag B", "tag B" }, Events());
		}

		[Fact]
		public void TheSkinOfEachComponentsSkinTypeShowsTheComponentItIsHanded()
		{
			PublishKit(false);
			PublishReader(false);
			PublishLCD(false);
			Connect();
			var skins = new Dictionary<string, Control>();
			foreach (PhidgetComponent component in new PhidgetComponent[] { new InterfaceKit(container), NewReader(), new TextLCD(container) })
			{
				// Each skin type is built through its parameterless constructor, then handed its
				// component, and stored under the component's class name.
				Control skin = Show((Control)Activator.CreateInstance(component.GetSkinType()));
				((IPhidgetComponentSkin)skin).PhidgetComponent = component;
				skins[component.GetType().Name] = skin;
			}
			server.Set(KIT + "attached", true);
			server.Set(READER + "attached", true);
			server.Set(LCD + "attached", true);
			WaitFor(() => Field<GroupBox>(skins["InterfaceKit"], "InterfaceKitGroupBox").Text.EndsWith("12345"), "the kit's skin");
			WaitFor(() => Field<GroupBox>(skins["RFID"], "rfidGroupBox").Text.EndsWith("23456"), "the reader's skin");
			WaitFor(() => Field<GroupBox>(skins["TextLCD"], "textLCDGroupBox").Text.EndsWith("34567"), "the LCD's skin");
		}

		[Fact]
		public void TheSkinShowsTagsWithTheirCountAndWritesOutputs()
		{
			PublishReader(true);
			Connect();
			RFID rfid = NewReader();
			rfid.UseDelayTime = true;
			rfid.DelayTime = 1.5f;
			// An attached reader can be handed to a skin whose window is not made yet.
			RFIDSkin skin = new RFIDSkin();
			skin.RFID = rfid;
			Show(skin);
			GroupBox box = Field<GroupBox>(skin, "rfidGroupBox");
			Assert.Equal("RFID - Serial# 23456", box.Text);
			// The skin shows the reader's delay and keeps it.
			Assert.Equal(1.5f, rfid.DelayTime);
			Assert.Equal(1.5m, Field<NumericUpDown>(skin, "numericUpDownDelay").Value);
			// Clearing the checkbox turns the delay off, so the second A below is reported and the
			// count reaches 2.
			Field<CheckBox>(skin, "checkBoxUseDelay").Checked = false;
			Field<NumericUpDown>(skin, "numericUpDownDelay").Value = 2.5m;
			Assert.False(skin.RFID.UseDelayTime);
			Assert.Equal(2.5f, skin.RFID.DelayTime);
			Assert.True(Field<CheckBox>(skin, "checkBoxOutput3").Checked);

			Label times = Field<Label>(skin, "lblTimesSeen");
			ListBox seen = Field<ListBox>(skin, "listBoxDetectedItems");
			server.Set(READER + "tag", "A");
			server.Set(READER + "tag", "A");
			WaitFor(() => times.Text == "Occurrence: \t2", "the second A");
			Assert.Equal("Tag:    A", Field<Label>(skin, "lblTag").Text);
			Assert.StartsWith("Last detection: \t", Field<Label>(skin, "lblDateSeen").Text);
			server.Set(READER + "tag", "B");
			WaitFor(() => seen.Items.Count == 2, "B in the list");
			Assert.Equal("Occurrence: \t1", times.Text);
			// The count restarts at 1 when another tag comes in between, and the list keeps one
			// entry for each distinct tag.
			server.Set(READER + "tag", "A");
			WaitFor(() => Field<Label>(skin, "lblTag").Text == "Tag:    A", "A again");
			Assert.Equal("Occurrence: \t1", times.Text);
			Assert.Equal(2, seen.Items.Count);
			Field<Button>(skin, "buttonClear").PerformClick();
			Assert.Empty(seen.Items);

			CheckBox output1 = Field<CheckBox>(skin, "checkBoxOutput1");
			output1.Checked = true;
			// Checked is set first, then OnMouseUp is raised by reflection as a click would raise
			// it, and the test waits for the write to output/1.
			Call(output1, typeof(Control), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			WaitFor(() => true.Equals(Written(READER + "output/1")), "the output write");

			server.Set(READER + "attached", false);
			WaitFor(() => box.Text == "RFID - Not Attached", "the detach");
		}
	}
}
