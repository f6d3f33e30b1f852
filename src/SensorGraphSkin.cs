/*
 * A user control that plots one analog sensor of an InterfaceKit against time with ZedGraph.
 * SensorChange values for the sensor chosen by SensorNumberA are buffered in a synchronized list.
 * On every 2000 ms tick of timerUpdate, the buffer becomes one averaged point and, when ShowRange
 * is on, a min/max bar; the latest 30 of each are kept and the graph is redrawn. The InterfaceKit
 * property hooks the kit's attach, detach and sensor events. The clearSensorEntries flag asks the
 * next tick to wipe the plotted data after the kit or the chosen sensor changes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using ZedGraph;

namespace MeldaRel.SharedPhidgets
{
    public class SensorGraphSkin : System.Windows.Forms.UserControl, IPhidgetComponentSkin
    {
        private System.Windows.Forms.GroupBox groupBoxGraphSkin;
        private System.ComponentModel.IContainer components;
        private InterfaceKit ik;
        GraphPane graphPane;
        PointPairList valueListA;
        PointPairList valueListB;
        PointPairList valueRangeListA;
        PointPairList valueRangeListB;
        ArrayList arrayListA;
        ArrayList unsynchronizedArrayListA = new ArrayList();
        ArrayList arrayListB;
        ArrayList unsynchronizedArrayListB = new ArrayList();
        DateTime timeLabel;
        EventHandler ik_AttachHandler;
        EventHandler ik_DetachHandler;
        IndexSensorChangeEventHandler ik_SensorChangeHandler;
        bool showRangeBars = true;
        private System.Windows.Forms.Timer timerUpdate;
        private ZedGraph.ZedGraphControl graphControlPanel;
        bool clearSensorEntries;
        int sensorNumberLineA = -1;
        /// <summary>
        /// InitializeComponent must run first because InitializeClass uses graphControlPanel, which
        /// InitializeComponent creates.
        /// </summary>
        public SensorGraphSkin()
		{
			InitializeComponent();
            InitializeClass();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Assigning null through the property removes this control's handlers from the
				// kit, so the kit no longer calls into a disposed control.
				this.InterfaceKit = null;
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
        private void InitializeClass()
        {
            SuspendLayout();
            // The synchronized wrappers lock on their SyncRoot; the tick handler takes those same
            // locks while reading and clearing the buffers.
            arrayListA = ArrayList.Synchronized(unsynchronizedArrayListA);
            arrayListB = ArrayList.Synchronized(unsynchronizedArrayListB);
            // The handlers are stored in fields so the same delegate instances can later be
            // removed in the InterfaceKit setter.
            this.ik_AttachHandler = new EventHandler(ik_Attach);
            this.ik_DetachHandler = new EventHandler(ik_Detach);
            this.ik_SensorChangeHandler = new IndexSensorChangeEventHandler(ik_SensorChange);
            graphPane = graphControlPanel.GraphPane;
            graphPane.Title.Text = "Sensor Graph\n(Shared Phidgets)";
            graphPane.XAxis.Title.Text = "Time";
            graphPane.YAxis.Title.Text = "Sensor Values";
            graphPane.XAxis.MajorGrid.IsVisible = true;
            graphPane.YAxis.MajorGrid.IsVisible = true;
            // The fixed 0..1200 scale leaves room above the 0..1000 range that InterfaceKit
            // normalisation produces.
            graphPane.YAxis.Scale.Max = 1200;
            graphPane.YAxis.Scale.Min = 0;
            graphPane.Chart.Fill = new Fill(System.Drawing.Color.White,System.Drawing.Color.LightGray, 45.0f);
            valueListA = new PointPairList();
            valueListB = new PointPairList();
            valueRangeListA = new PointPairList();
            valueRangeListB = new PointPairList();
            graphPane.XAxis.Color = System.Drawing.Color.LightGray;
            // The X values are XDate values built from DateTime.Now in the tick handler.
            graphPane.XAxis.Type = AxisType.Date;
            graphPane.AxisChange(this.CreateGraphics());
            graphControlPanel.Update();
            ResumeLayout();
        }
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.groupBoxGraphSkin = new System.Windows.Forms.GroupBox();
            this.graphControlPanel = new ZedGraph.ZedGraphControl();
            this.timerUpdate = new System.Windows.Forms.Timer(this.components);
            this.groupBoxGraphSkin.SuspendLayout();
            this.SuspendLayout();
            //
            // groupBoxGraphSkin
            //
            this.groupBoxGraphSkin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.groupBoxGraphSkin.Controls.Add(this.graphControlPanel);
            this.groupBoxGraphSkin.Location = new System.Drawing.Point(0, 0);
            this.groupBoxGraphSkin.Name = "groupBoxGraphSkin";
            this.groupBoxGraphSkin.Size = new System.Drawing.Size(552, 360);
            this.groupBoxGraphSkin.TabIndex = 0;
            this.groupBoxGraphSkin.TabStop = false;
            this.groupBoxGraphSkin.Text = "Sensor Graph";
            //
            // graphControlPanel
            //
            this.graphControlPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.graphControlPanel.IsAutoScrollRange = false;
            this.graphControlPanel.IsEnableHPan = true;
            this.graphControlPanel.IsEnableVPan = true;
            this.graphControlPanel.IsEnableZoom = true;
            this.graphControlPanel.IsScrollY2 = false;
            this.graphControlPanel.IsShowContextMenu = true;
            this.graphControlPanel.IsShowHScrollBar = false;
            this.graphControlPanel.IsShowPointValues = false;
            this.graphControlPanel.IsShowVScrollBar = false;
            this.graphControlPanel.IsZoomOnMouseCenter = false;
            this.graphControlPanel.Location = new System.Drawing.Point(16, 24);
            this.graphControlPanel.Name = "graphControlPanel";
            this.graphControlPanel.PanButtons = System.Windows.Forms.MouseButtons.Left;
            this.graphControlPanel.PanButtons2 = System.Windows.Forms.MouseButtons.Middle;
            this.graphControlPanel.PanModifierKeys2 = System.Windows.Forms.Keys.None;
            this.graphControlPanel.PointDateFormat = "g";
            this.graphControlPanel.PointValueFormat = "G";
            this.graphControlPanel.ScrollMaxX = 0;
            this.graphControlPanel.ScrollMaxY = 0;
            this.graphControlPanel.ScrollMaxY2 = 0;
            this.graphControlPanel.ScrollMinX = 0;
            this.graphControlPanel.ScrollMinY = 0;
            this.graphControlPanel.ScrollMinY2 = 0;
            this.graphControlPanel.Size = new System.Drawing.Size(520, 320);
            this.graphControlPanel.TabIndex = 0;
            this.graphControlPanel.ZoomButtons = System.Windows.Forms.MouseButtons.Left;
            this.graphControlPanel.ZoomButtons2 = System.Windows.Forms.MouseButtons.None;
            this.graphControlPanel.ZoomModifierKeys = System.Windows.Forms.Keys.None;
            this.graphControlPanel.ZoomModifierKeys2 = System.Windows.Forms.Keys.None;
            this.graphControlPanel.ZoomStepFraction = 0.1;
            //
            // timerUpdate
            //
            this.timerUpdate.Enabled = true;
            this.timerUpdate.Interval = 2000;
            this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
            //
            // SensorGraphSkin
            //
            this.Controls.Add(this.groupBoxGraphSkin);
            this.Name = "SensorGraphSkin";
            this.Size = new System.Drawing.Size(552, 360);
            this.groupBoxGraphSkin.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		
        [Browsable(false)]
        public PhidgetComponent PhidgetComponent
        {
            get {
                return ik;
            }
            set {
                // A component that is not an InterfaceKit is stored as null, which only unhooks
                // the current kit.
                this.InterfaceKit = value as InterfaceKit;
            }
        }

        [
        Category("Phidgets"),
        Description("The number of the sensor to draw.")
        ]
        public int SensorNumberA
        {
            get {
                return sensorNumberLineA;
            }
            set {
                sensorNumberLineA = value;
                // Changing the sensor rebuilds the curves and schedules the old data to be
                // cleared; -1 means no curve is drawn.
                initGraphLines();
            }
        }

        [
        Category("Phidgets"),
        Description("Display the range of values with the graph bar chart.")
        ]
        public bool ShowRange
        {
            get {
                return showRangeBars;
            }
            set {
                // This affects only bars added later; bars already plotted stay until the data is
                // cleared.
                showRangeBars = value;
            }
        }

        [
        Category("Phidgets"),
        Description("Update interval of the graph plot.")
        ]
        public int UpdateInterval
        {
            get {
                return timerUpdate.Interval;
            }
            set {
                return;
            }
        }

		[
		Category("Phidgets"),
		Description("The interface kit phidget component to observe.")
		]
        public InterfaceKit InterfaceKit
        {
            get {
                return ik;
            }
            set {
                //unhook.
                if (null != ik) {
                    ik.Attach -= this.ik_AttachHandler;
                    ik.Detach -= this.ik_DetachHandler;
                    ik.SensorChange -= this.ik_SensorChangeHandler;
                }
                ik = value;
                if (null != ik) {
                    ik.Attach += this.ik_AttachHandler;
                    ik.Detach += this.ik_DetachHandler;
                    ik.SensorChange += this.ik_SensorChangeHandler;
                    // When the kit is already attached, the caption is set up at once instead of
                    // waiting for an Attach event.
                    if (ik.Attached) {
                        AttachInitialize();
                    }
                }
                clearSensorEntries = true;
            }
        }
        private delegate void AttachInitializeDelegate();
        private void AttachInitialize()
        {
            groupBoxGraphSkin.Enabled = true;
            // Shows the serial number of the kit's PhidgetDevice and re-enables the group box that
            // a detach disables.
            groupBoxGraphSkin.Text = "Sensor Graph. InterfaceKit Serial: " + ik.PhidgetDevice.SerialNumber;
        }
        private void ik_Attach(object sender, EventArgs e)
        {
            // Invoke runs the update on this control's thread and blocks the caller until it is
            // done.
            this.Invoke(new AttachInitializeDelegate(AttachInitialize));
        }
        private delegate void DetachInitializeDelegate();
        private void DetachInitialize()
        {
            clearSensorEntries = true;
            groupBoxGraphSkin.Enabled = false;
            groupBoxGraphSkin.Text = "Sensor Graph. InterfaceKit detached.";
        }
        private void ik_Detach(object sender, EventArgs e)
        {
            this.Invoke(new DetachInitializeDelegate(DetachInitialize));
        }
        private void ik_SensorChange(object sender, IndexSensorChangeEventArgs e)
        {
            if (e.Index == SensorNumberA) {
                // Values for other sensors are dropped; the value arrives already normalised by
                // InterfaceKit.
                arrayListA.Add(e.Value);
            }
        }

        private void initGraphLines() {
            // The curves hold references to valueListA and valueRangeListA, so points later added
            // to those lists appear without rebuilding the curves.
            graphPane.CurveList.Clear();
            if (SensorNumberA != -1) {
                LineItem lineItem = graphPane.AddCurve("Sensor " + SensorNumberA + " Average", 
                    valueListA, System.Drawing.Color.DarkGreen, SymbolType.Circle);
                lineItem.Line.Width = 2.0f;
                lineItem.Symbol.Size = 8.0f;
                lineItem.Symbol.Fill = new Fill(System.Drawing.Color.DarkGreen);
                ErrorBarItem errorBarItem = graphPane.AddErrorBar("Sensor " + SensorNumberA + " Range",
                    valueRangeListA, System.Drawing.Color.YellowGreen);
                errorBarItem.Bar.PenWidth = 3.0f;
                errorBarItem.Bar.Symbol.IsVisible = false;
            }
            clearSensorEntries = true;
        }
        private void timerUpdate_Tick(object sender, System.EventArgs e)
        {
            // Clearing runs even when no kit is set, so a removed kit's points disappear on the
            // next tick.
            if (clearSensorEntries) {
                clearSensorEntries = false;
                valueRangeListA.Clear();
                valueRangeListB.Clear();
                valueListA.Clear();
                valueListB.Clear();
            }
            if (null == this.InterfaceKit)
                return;
            if (!this.InterfaceKit.Attached)
                return;
            if (Util.InDevelopmentEnvironment)
                return;
            try {
                // Points are added only for a kit reporting exactly 8 sensors. Any exception in
                // this block, for example from an out-of-range SensorNumberA, is caught and that
                // tick is skipped.
                if (this.InterfaceKit.Sensors.Count != 8)
                    return;
                timeLabel = DateTime.Now; 
                lock (arrayListA.SyncRoot) {
                    lock (arrayListB.SyncRoot) {
                        if (SensorNumberA != -1) {
                            // If no SensorChange arrived since the last tick, the current reading
                            // is used instead, so the line still gets a point and min, max and
                            // average never see an empty buffer.
                            if (arrayListA.Count == 0) {
                                arrayListA.Add(this.InterfaceKit.Sensors[SensorNumberA].Value);
                            }
                            // Example: buffered values 500, 540 and 580 give a point at 540 and a
                            // bar from 500 to 580. With 30 points kept and a 2000 ms tick, the
                            // graph spans about one minute.
                            valueListA.Add(new XDate(timeLabel), average(arrayListA));
                            if (valueListA.Count > 30)
                                valueListA.RemoveAt(0);
                            
                            if (showRangeBars) {
                                valueRangeListA.Add(new XDate(timeLabel), max(arrayListA), min(arrayListA));
                                if (valueRangeListA.Count > 30)
                                    valueRangeListA.RemoveAt(0);
                            }
                        }
                        // The buffers are emptied while the locks are still held, so a value added
                        // during this tick waits and lands in the next one rather than being lost.
                        arrayListA.Clear();
                        arrayListB.Clear();
                        // The scales are adjusted to the new data first, then ZedGraph is told
                        // to redraw this panel.
                        using (Graphics graphics = this.CreateGraphics())
                            graphPane.AxisChange(graphics);
                        graphControlPanel.Update();
                        graphControlPanel.Refresh();
                    }
                }
            }
            catch{}
        }
        private int max(ArrayList list)
        {
            // Returns int.MinValue for an empty list; the tick handler always adds a value before
            // calling this.
            int max = int.MinValue;
            if (list.Count > 0)
                foreach (int val in list)
                    if (val > max)
                        max = val;
            return max;
        }
        private int min(ArrayList list)
        {
            int min = int.MaxValue;
            if (list.Count > 0)
                foreach (int val in list)
                    if (val < min)
                        min = val;
            return min;
        }
        /// <summary>
        /// Returns 0 for an empty list; elements are unboxed as int.
        /// </summary>
        private double average(ArrayList list)
        {
            double sum = 0;
            int count = list.Count;
            if (count > 0) {
                foreach (int val in list)
                    sum += val;
                sum = sum / count;
            }
            return sum;
        }
        protected void message(String message) {
            // Writes only when Constants.ECHO_MESSAGES is set, and prefixes the message with the
            // runtime type name.
            if (Constants.ECHO_MESSAGES) {
                Console.WriteLine(this.GetType() + ": " + message);
            }
        }
    }
    
}
