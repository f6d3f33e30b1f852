/*
 * Checks InterfaceKit and its skins against entries published on a live server. It covers
 * attaching when the kit's attached entry turns true, and input, output and sensor changes. It
 * also covers detaching on false, on removal or on close, sensor normalizing and change triggers,
 * and the InterfaceKitSkin, CircularTouchSkin and SensorGraphSkin controls. Each kit event is
 * recorded as a short string in a shared list, which the tests compare with the expected order.
 * Changes arrive on the connection's reading thread, so the list is locked, and checks wait for an
 * event or a control before asserting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using PointPairList = ZedGraph.PointPairList;

namespace MeldaRel.SharedPhidgets.Tests
{
	public class InterfaceKitTests : ServerTest
	{
		/// <summary>
		/// Events are added on the reading thread while the test thread reads them, so every access
		/// goes through Add, Saw or Events, which lock the list.
		/// </summary>
		private readonly List<string> events = new List<string>();

		private InterfaceKit NewKit()
		{
			InterfaceKit ik = new InterfaceKit(container);
			ik.Attach += delegate { Add("attach"); };
			ik.Detach += delegate { Add("detach"); };
			ik.InputChange += delegate(object sender, BitStateChangeEventArgs e) { Add("input " + e.Index + " " + e.State); };
			ik.OutputChange += delegate(object sender, BitStateChangeEventArgs e) { Add("output " + e.Index + " " + e.State); };
			ik.SensorChange += delegate(object sender, IndexSensorChangeEventArgs e) { Add("sensor " + e.Index + " " + e.Value); };
			return ik;
		}

		private void Add(string e)
		{
			lock (events)
				events.Add(e);
		}

		private bool Saw(string e)
		{
			lock (events)
				return events.Contains(e);
		}

		private string[] Events()
		{
			lock (events)
				return events.ToArray();
		}

		[Fact]
		public void AKitAttachesWhenAttachedTurnsTrueAndReportsItsCountsAndChanges()
		{
			PublishKit(false);
			Connect();
			InterfaceKit ik = NewKit();
			// With the kit's attached entry not true, the new component starts detached.
			Assert.False(ik.Attached);
			server.Set(KIT + "attached", true);
			WaitFor(() => ik.Attached, "the attach");
			Assert.Equal(new[] { 8, 8, 8 }, new[] { ik.Inputs.Count, ik.Outputs.Count, ik.Sensors.Count });
			Assert.Equal(12345, ik.PhidgetDevice.SerialNumber);

			server.Set(KIT + "input/2", true);
			server.Set(KIT + "sensor/1", 700);
			WaitFor(() => Saw("sensor 1 700"), "the sensor change");
			// Input 2 is sent before sensor 1, and Receive hands changes on in arrival order, so
			// once the sensor event is seen the input event is already in the list.
			Assert.Contains("input 2 True", Events());
			Assert.True(ik.Inputs[2].State);
			Assert.Equal(700, ik.Sensors[1].Value);

			ik.Outputs[5].State = true;
			// Setting an output raises OutputChange at once, before the server holds the value;
			// the write to the server is awaited next.
			Assert.Contains("output 5 True", Events());
			WaitFor(() => true.Equals(Written(KIT + "output/5")), "the output write");
			Assert.True(ik.Outputs[5].State);
		}

		[Fact]
		public void AKitAttachedBeforeTheComponentAttachesItAndClosingDetachesIt()
		{
			server.Set(LCD + "attached", true);
			PublishKit(true);
			Connect();
			InterfaceKit ik = NewKit();
			// A kit that is already attached when the component is made starts attached without an
			// attach event, which is why the close below records only a detach.
			Assert.True(ik.Attached);
			Assert.Equal("phidgetinterfacekit", ik.PhidgetDevice.Name);

			connectionManager.closeConnection();
			WaitFor(() => !ik.Attached, "the detach on close");
			Assert.Equal(new[] { "detach" }, Events());
		}

		[Fact]
		public void AKitDetachesWhenAttachedTurnsFalseOrIsRemoved()
		{
			PublishKit(true);
			Connect();
			InterfaceKit ik = NewKit();
			server.Set(KIT + "attached", false);
			WaitFor(() => !ik.Attached, "the detach");
			Assert.Null(ik.Sensors);

			server.Set(KIT + "attached", true);
			WaitFor(() => ik.Attached, "the attach");
			server.Remove(KIT + "attached");
			WaitFor(() => !ik.Attached, "the detach on removal");
			Assert.Equal(new[] { "detach", "attach", "detach" }, Events());
		}

		[Fact]
		public void AnAttachedKitFollowsOnlyItsOwnDevice()
		{
			PublishLCD(true);
			PublishKit(true);
			Connect();
			InterfaceKit ik = NewKit();
			// Another kit under a different serial attaches and detaches, and the LCD goes away,
			// yet none of this reaches the component. Its input change is sent last, so seeing
			// that event means all the earlier changes were handled.
			const string OTHER = "/sharedphidgets/phidgetinterfacekit/11111/";
			server.Remove(LCD + "attached");
			server.Set(OTHER + "attached", true);
			server.Set(OTHER + "attached", false);
			server.Set(KIT + "input/1", true);
			WaitFor(() => Saw("input 1 True"), "the kit's own change");
			Assert.True(ik.Attached);
			Assert.Equal(12345, ik.PhidgetDevice.SerialNumber);
			Assert.Equal(new[] { "input 1 True" }, Events());
		}

		[Fact]
		public void SensorValuesAreNormalizedAndRaisedOnlyPastTheChangeTrigger()
		{
			PublishKit(true);
			Connect();
			InterfaceKit ik = NewKit();
			Assert.Equal(new[] { 0, 1000, 60 }, new[] { ik.Sensors[0].NormalizeMinimum, ik.Sensors[0].NormalizeMaximum, ik.Sensors[0].Sensitivity });
			ik.Sensors[0].NormalizeMinimum = 200;
			ik.Sensors[0].NormalizeMaximum = 600;
			ik.Sensors[0].Sensitivity = 100;
			// Sensor 0's raw 500 maps from 200..600 onto 0..1000 as (500 - 200) * 1000 / 400 =
			// 750, while sensor 1 keeps the full range and shows its raw 500.
			Assert.Equal(750, ik.Sensors[0].Value);
			Assert.Equal(500, ik.Sensors[1].Value);

			// Readings below the minimum clamp to 0 and readings above the maximum clamp to 1000.
			// An event is raised only when the normalized value has moved far enough from the last
			// one raised.
			foreach (int reading in new[] { 300, 330, 400, 100, 900, 950 })
				server.Set(KIT + "sensor/0", reading);
			// Sensor 1's reading is sent last as a marker: its event shows that all six sensor 0
			// readings have been handled.
			server.Set(KIT + "sensor/1", 540);
			WaitFor(() => Saw("sensor 1 540"), "the last reading");
			// 300 -> 250; 330 -> 325 is within 100 of it; 400 -> 500; 100 -> 0; 900 -> 1000; 950 holds 1000.
			Assert.Equal(new[] { "sensor 0 250", "sensor 0 500", "sensor 0 0", "sensor 0 1000", "sensor 1 540" }, Events());
		}

		[Fact]
		public void TheSkinBuildsItsControlsOnAttachShowsChangesAndWritesBack()
		{
			PublishKit(false);
			Connect();
			InterfaceKit ik = NewKit();
			InterfaceKitSkin skin = Show(new InterfaceKitSkin());
			skin.InterfaceKit = ik;
			GroupBox box = Field<GroupBox>(skin, "InterfaceKitGroupBox");
			// The controls are built on attach, so their arrays are read only after the caption
			// shows the serial number.
			Assert.Equal("Interface Kit - Not Attached", box.Text);

			server.Set(KIT + "attached", true);
			WaitFor(() => box.Text == "Interface Kit - Serial# 12345", "the attach");
			CheckBox[] outputs = Field<CheckBox[]>(skin, "outputCheckBoxes");
			Label[] inputs = Field<Label[]>(skin, "inputLabels");
			Label[] sensors = Field<Label[]>(skin, "sensorLabels");
			Assert.Equal(new[] { 8, 8, 8 }, new[] { outputs.Length, inputs.Length, sensors.Length });
			Assert.Equal("500", sensors[3].Text);
			// The skin sets every sensor to its Medium sensitivity.
			Assert.Equal(20, ik.Sensors[3].Sensitivity);

			server.Set(KIT + "input/4", true);
			server.Set(KIT + "sensor/3", 640);
			WaitFor(() => sensors[3].Text == "640", "the sensor label");
			// An input that is on turns its label coral.
			WaitFor(() => inputs[4].BackColor == Color.Coral, "the input label");

			outputs[6].Checked = true;
			WaitFor(() => true.Equals(Written(KIT + "output/6")), "the output write");

			ComboBox[] sensitivities = Field<ComboBox[]>(skin, "sensorComboBoxes");
			sensitivities[3].SelectedIndex = 2;
			// The third entry in the sensitivity box sets sensitivity 1.
			Assert.Equal(1, ik.Sensors[3].Sensitivity);
			TrackBar minimum = Field<TrackBar[]>(skin, "sensorMinTrackBars")[3];
			minimum.Value = 300;
			// Setting TrackBar.Value raises no Scroll event, so OnScroll is called directly to run
			// the skin's handler.
			Call(minimum, typeof(TrackBar), "OnScroll", EventArgs.Empty);
			Assert.Equal(299, ik.Sensors[3].NormalizeMinimum);
			TrackBar maximum = Field<TrackBar[]>(skin, "sensorMaxTrackBars")[3];
			maximum.Value = 700;
			Call(maximum, typeof(TrackBar), "OnScroll", EventArgs.Empty);
			// A bar moved to 300 stores minimum 299, and one moved to 700 stores maximum 701: the
			// minimum is kept one under the bar and the maximum one over.
			Assert.Equal(701, ik.Sensors[3].NormalizeMaximum);

			server.Set(KIT + "attached", false);
			WaitFor(() => box.Text == "Interface Kit - Not Attached", "the detach");
			// The controls are built again with the raised minimum.
			server.Set(KIT + "attached", true);
			WaitFor(() => box.Text == "Interface Kit - Serial# 12345", "the second attach");
			// The rebuilt minimum bar reads the kit's stored 299, not the 300 it was moved to.
			Assert.Equal(299, Field<TrackBar[]>(skin, "sensorMinTrackBars")[3].Value);
		}

		[Fact]
		public void TheCircularTouchSkinShowsThePositionTouchAndNear()
		{
			PublishKit(true);
			Connect();
			// An attached kit can be handed to a skin whose window is not made yet.
			CircularTouchSkin skin = new CircularTouchSkin();
			skin.InterfaceKit = NewKit();
			Show(skin);
			// The caption is filled when the skin is shown, from the kit that was attached
			// earlier.
			Assert.Equal("Circular Touch - Serial# 12345", Field<GroupBox>(skin, "InterfaceKitGroupBox").Text);

			server.Set(KIT + "sensor/0", 250);
			server.Set(KIT + "input/0", true);
			server.Set(KIT + "input/1", true);
			// With both inputs on, the near label turns orange and the touch label red, and the
			// position label shows the raw reading.
			WaitFor(() => Field<Label>(skin, "labelFingerNear").BackColor == Color.Orange, "finger near");
			Assert.Equal(Color.Red, Field<Label>(skin, "labelFingerTouch").BackColor);
			Assert.Equal("250", Field<Label>(skin, "labelPosition").Text);
			// The reading 250 of 1000 is a quarter turn, 250 / 1000 * 2π = π/2, compared to three
			// decimal places.
			Assert.Equal(Math.PI / 2, Field<float>(skin, "currentPosition"), 3);
		}

		[Fact]
		public void TheSensorGraphPlotsTheAverageAndRangeOfEachTick()
		{
			PublishKit(true);
			Connect();
			SensorGraphSkin skin = Show(new SensorGraphSkin());
			skin.SensorNumberA = 2;
			skin.InterfaceKit = NewKit();
			skin.InterfaceKit.Sensors[2].Sensitivity = 1;
			Call(skin, typeof(SensorGraphSkin), "timerUpdate_Tick", skin, EventArgs.Empty);
			PointPairList averages = Field<PointPairList>(skin, "valueListA");
			PointPairList ranges = Field<PointPairList>(skin, "valueRangeListA");
			// A tick with no reading plots the current value.
			Assert.Equal(500, averages[0].Y);

			server.Set(KIT + "sensor/2", 100);
			server.Set(KIT + "sensor/2", 300);
			WaitFor(() => skin.InterfaceKit.Sensors[2].Value == 300, "the readings");
			// The kit can hold the new value before the skin has handled its change, so the test
			// pauses briefly before the tick.
			Pump(50);
			Call(skin, typeof(SensorGraphSkin), "timerUpdate_Tick", skin, EventArgs.Empty);
			// The tick averages the readings since the last tick, (100 + 300) / 2 = 200, and plots
			// their range with the high of 300 in Y and the low of 100 in Z.
			Assert.Equal(200, averages[1].Y);
			Assert.Equal(new[] { 300.0, 100.0 }, new[] { ranges[1].Y, ranges[1].Z });
		}
	}
}
