/*
 * Shows an interface kit in a Windows Forms control, with one checkbox per digital output, one
 * label per digital input and one row per analog sensor. The row has a read-only value slider, a
 * sensitivity choice and normalize minimum and maximum sliders. Setting the InterfaceKit property
 * subscribes to the kit's events and, if the kit is already attached, builds the controls at once;
 * otherwise the Attach event builds them. Kit events arrive off the UI thread and are marshalled
 * with Invoke before they touch controls. A timer fades each changed sensor label from coral back
 * to the normal colour, using per-sensor countdowns that SensorChangeExecute sets and the timer's
 * Tick handler decrements.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using MeldaRel.Networking;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// A UserControl which implements the IPhidgetComponentSkin interface to render a default Interface Kit skin.
	/// </summary>
	public class InterfaceKitSkin : System.Windows.Forms.UserControl, IPhidgetComponentSkin
	{
		/// <summary>
		/// The kit being shown; it is replaced only through the InterfaceKit setter, and Dispose
		/// disposes it with the control.
		/// </summary>
		private InterfaceKit ik;
		/// <summary>
		/// The control arrays below are parallel and indexed by channel number; each is null until
		/// AttachInitialize builds it and again after the setter clears it.
		/// </summary>
		private CheckBox [] outputCheckBoxes;
		private System.Windows.Forms.GroupBox sensorsGroupBox;
		private System.Windows.Forms.Panel sensorsPanel;
		private System.Windows.Forms.Timer changeSensorColorTimer;
		private GroupBox outputsGroupBox;
		private GroupBox inputsGroupBox;
		private Panel outputsPanel;
		private Panel inputsPanel;
		private Label [] inputLabels;
		private Label [] sensorLabels;
		/// <summary>
		/// Ticks of colour fade left per sensor: 10 after a change, counting down to 0 on each
		/// timer tick.
		/// </summary>
		private int [] sensorChangeCountDown;
		private int [] inputChangeCountDown;
		private TrackBar [] sensorTrackBars;
		private Label [] sensorTrackBarLabels;
		private ComboBox [] sensorComboBoxes;
		private ToolTip toolTip1;
		private TrackBar [] sensorMinTrackBars;
		private TrackBar [] sensorMaxTrackBars;
		private Panel sensorLabelsPanel;
		private Label lbl_SensorValue;
		private Label lbl_Sensitivity;
		private Label lbl_Min;
		private Label lbl_Max;
		private Label label4;
		/// <summary>
		/// Delegates are created once in the constructor so the same instances are used to
		/// subscribe and unsubscribe.
		/// </summary>
		private EventHandler ik_AttachHandler;
		private EventHandler ik_DetachHandler;
		private BitStateChangeEventHandler ik_InputChangeHandler;
		private BitStateChangeEventHandler ik_OutputChangeHandler;
		private IndexSensorChangeEventHandler ik_SensorChangeHandler;
		private EventHandler outputCheckBox_CheckedChangedHandler;
		private EventHandler sensorComboBoxes_SelectedIndexChangedHandler;
		private EventHandler sensorMinTrackBars_ScrollHandler;
		private EventHandler sensorMaxTrackBars_ScrollHandler;
		private System.ComponentModel.IContainer components;
		private GroupBox InterfaceKitGroupBox;

		/// <summary>
		/// Initializes a new instance of the <see cref="InterfaceKitSkin"/> class.
		/// </summary>
		public InterfaceKitSkin()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			ik_AttachHandler = new EventHandler(ik_Attach);
			ik_DetachHandler = new EventHandler(ik_Detach);
			ik_InputChangeHandler = new BitStateChangeEventHandler(ik_InputChange);
			ik_OutputChangeHandler = new BitStateChangeEventHandler(ik_OutputChange);
			ik_SensorChangeHandler = new IndexSensorChangeEventHandler(ik_SensorChange);

			outputCheckBox_CheckedChangedHandler = new EventHandler(outputCheckBox_CheckedChanged);
			sensorComboBoxes_SelectedIndexChangedHandler = new EventHandler(sensorComboBoxes_SelectedIndexChanged);
			sensorMinTrackBars_ScrollHandler = new EventHandler(sensorMinTrackBars_Scroll);
			sensorMaxTrackBars_ScrollHandler = new EventHandler(sensorMaxTrackBars_Scroll);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The kit and the designer components are released only on an explicit Dispose, not
			// from a finalizer.
			if(disposing)
			{
				if(ik != null)
					ik.Dispose();

				if(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.outputsGroupBox = new System.Windows.Forms.GroupBox();
			this.outputsPanel = new System.Windows.Forms.Panel();
			this.inputsGroupBox = new System.Windows.Forms.GroupBox();
			this.inputsPanel = new System.Windows.Forms.Panel();
			this.sensorsGroupBox = new System.Windows.Forms.GroupBox();
			this.sensorsPanel = new System.Windows.Forms.Panel();
			this.sensorLabelsPanel = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.lbl_Max = new System.Windows.Forms.Label();
			this.lbl_Min = new System.Windows.Forms.Label();
			this.lbl_Sensitivity = new System.Windows.Forms.Label();
			this.lbl_SensorValue = new System.Windows.Forms.Label();
			this.changeSensorColorTimer = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.InterfaceKitGroupBox = new System.Windows.Forms.GroupBox();
			this.outputsGroupBox.SuspendLayout();
			this.inputsGroupBox.SuspendLayout();
			this.sensorsGroupBox.SuspendLayout();
			this.sensorLabelsPanel.SuspendLayout();
			this.InterfaceKitGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// outputsGroupBox
			// 
			this.outputsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left);
			this.outputsGroupBox.Controls.Add(this.outputsPanel);
			this.outputsGroupBox.Enabled = false;
			this.outputsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.outputsGroupBox.Location = new System.Drawing.Point(8, 16);
			this.outputsGroupBox.Name = "outputsGroupBox";
			this.outputsGroupBox.Size = new System.Drawing.Size(64, 392);
			this.outputsGroupBox.TabIndex = 3;
			this.outputsGroupBox.TabStop = false;
			this.outputsGroupBox.Text = "Outputs";
			// 
			// outputsPanel
			// 
			this.outputsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.outputsPanel.DockPadding.Bottom = 4;
			this.outputsPanel.DockPadding.Left = 8;
			this.outputsPanel.DockPadding.Right = 4;
			this.outputsPanel.DockPadding.Top = 4;
			this.outputsPanel.Location = new System.Drawing.Point(3, 16);
			this.outputsPanel.Name = "outputsPanel";
			this.outputsPanel.Size = new System.Drawing.Size(58, 373);
			this.outputsPanel.TabIndex = 0;
			// 
			// inputsGroupBox
			// 
			this.inputsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left);
			this.inputsGroupBox.Controls.Add(this.inputsPanel);
			this.inputsGroupBox.Enabled = false;
			this.inputsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.inputsGroupBox.Location = new System.Drawing.Point(80, 16);
			this.inputsGroupBox.Name = "inputsGroupBox";
			this.inputsGroupBox.Size = new System.Drawing.Size(64, 392);
			this.inputsGroupBox.TabIndex = 4;
			this.inputsGroupBox.TabStop = false;
			this.inputsGroupBox.Text = "Inputs";
			// 
			// inputsPanel
			// 
			this.inputsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.inputsPanel.DockPadding.All = 4;
			this.inputsPanel.Location = new System.Drawing.Point(3, 16);
			this.inputsPanel.Name = "inputsPanel";
			this.inputsPanel.Size = new System.Drawing.Size(58, 373);
			this.inputsPanel.TabIndex = 0;
			// 
			// sensorsGroupBox
			// 
			this.sensorsGroupBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.sensorsGroupBox.Controls.Add(this.sensorsPanel);
			this.sensorsGroupBox.Controls.Add(this.sensorLabelsPanel);
			this.sensorsGroupBox.Enabled = false;
			this.sensorsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.sensorsGroupBox.Location = new System.Drawing.Point(152, 16);
			this.sensorsGroupBox.Name = "sensorsGroupBox";
			this.sensorsGroupBox.Size = new System.Drawing.Size(440, 392);
			this.sensorsGroupBox.TabIndex = 5;
			this.sensorsGroupBox.TabStop = false;
			this.sensorsGroupBox.Text = "Sensors";
			// 
			// sensorsPanel
			// 
			this.sensorsPanel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.sensorsPanel.DockPadding.Bottom = 4;
			this.sensorsPanel.DockPadding.Left = 8;
			this.sensorsPanel.DockPadding.Right = 4;
			this.sensorsPanel.DockPadding.Top = 4;
			this.sensorsPanel.Location = new System.Drawing.Point(3, 48);
			this.sensorsPanel.Name = "sensorsPanel";
			this.sensorsPanel.Size = new System.Drawing.Size(434, 336);
			this.sensorsPanel.TabIndex = 0;
			this.sensorsPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.sensorsPanel_Paint);
			// 
			// sensorLabelsPanel
			// 
			this.sensorLabelsPanel.Controls.Add(this.label4);
			this.sensorLabelsPanel.Controls.Add(this.lbl_Max);
			this.sensorLabelsPanel.Controls.Add(this.lbl_Min);
			this.sensorLabelsPanel.Controls.Add(this.lbl_Sensitivity);
			this.sensorLabelsPanel.Controls.Add(this.lbl_SensorValue);
			this.sensorLabelsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.sensorLabelsPanel.Location = new System.Drawing.Point(3, 16);
			this.sensorLabelsPanel.Name = "sensorLabelsPanel";
			this.sensorLabelsPanel.Size = new System.Drawing.Size(434, 32);
			this.sensorLabelsPanel.TabIndex = 1;
			// 
			// label4
			// 
			this.label4.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.label4.Location = new System.Drawing.Point(338, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.TabIndex = 4;
			this.label4.Text = "Normalize";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbl_Max
			// 
			this.lbl_Max.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lbl_Max.Location = new System.Drawing.Point(386, 16);
			this.lbl_Max.Name = "lbl_Max";
			this.lbl_Max.Size = new System.Drawing.Size(48, 16);
			this.lbl_Max.TabIndex = 3;
			this.lbl_Max.Text = "Max";
			this.lbl_Max.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbl_Min
			// 
			this.lbl_Min.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.lbl_Min.Location = new System.Drawing.Point(338, 16);
			this.lbl_Min.Name = "lbl_Min";
			this.lbl_Min.Size = new System.Drawing.Size(48, 16);
			this.lbl_Min.TabIndex = 2;
			this.lbl_Min.Text = "Min";
			this.lbl_Min.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbl_Sensitivity
			// 
			this.lbl_Sensitivity.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lbl_Sensitivity.Location = new System.Drawing.Point(282, 0);
			this.lbl_Sensitivity.Name = "lbl_Sensitivity";
			this.lbl_Sensitivity.Size = new System.Drawing.Size(56, 32);
			this.lbl_Sensitivity.TabIndex = 1;
			this.lbl_Sensitivity.Text = "Sensitivity";
			this.lbl_Sensitivity.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbl_SensorValue
			// 
			this.lbl_SensorValue.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lbl_SensorValue.Location = new System.Drawing.Point(0, 0);
			this.lbl_SensorValue.Name = "lbl_SensorValue";
			this.lbl_SensorValue.Size = new System.Drawing.Size(282, 32);
			this.lbl_SensorValue.TabIndex = 0;
			this.lbl_SensorValue.Text = "Sensor Value";
			this.lbl_SensorValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// changeSensorColorTimer
			// 
			this.changeSensorColorTimer.Tick += new System.EventHandler(this.changeSensorColorTimer_Tick);
			// 
			// InterfaceKitGroupBox
			// 
			this.InterfaceKitGroupBox.Controls.Add(this.outputsGroupBox);
			this.InterfaceKitGroupBox.Controls.Add(this.sensorsGroupBox);
			this.InterfaceKitGroupBox.Controls.Add(this.inputsGroupBox);
			this.InterfaceKitGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.InterfaceKitGroupBox.Location = new System.Drawing.Point(0, 0);
			this.InterfaceKitGroupBox.Name = "InterfaceKitGroupBox";
			this.InterfaceKitGroupBox.Size = new System.Drawing.Size(600, 416);
			this.InterfaceKitGroupBox.TabIndex = 6;
			this.InterfaceKitGroupBox.TabStop = false;
			this.InterfaceKitGroupBox.Text = "Interface Kit - Not Attached";
			// 
			// InterfaceKitSkin
			// 
			this.Controls.Add(this.InterfaceKitGroupBox);
			this.Name = "InterfaceKitSkin";
			this.Size = new System.Drawing.Size(600, 416);
			this.outputsGroupBox.ResumeLayout(false);
			this.inputsGroupBox.ResumeLayout(false);
			this.sensorsGroupBox.ResumeLayout(false);
			this.sensorLabelsPanel.ResumeLayout(false);
			this.InterfaceKitGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Gets or sets the <see cref="PhidgetComponent"/> which this skin will apply to.
		/// </summary>
		/// <remarks>
		/// This property is really only useful for runtime changing of the PhidgetComponent
		/// that a skin object is attached to.  Otherwise, see the <see cref="InterfaceKit"/> property.
		/// </remarks>
		/// <value>A Phidget Component.</value>
		[Browsable(false)]
		public PhidgetComponent PhidgetComponent
		{
			get
			{
				// Returns the kit typed as its base component.
				return ik;
			}
			set
			{
				// A component that is not an InterfaceKit becomes null here, which clears the skin
				// and leaves it without a kit.
				this.InterfaceKit = value as InterfaceKit;
			}
		}

		/// <summary>
		/// Gets or sets the interface kit phidget component to skin.
		/// </summary>
		/// <value>The interface kit phidget component to skin.</value>
		[Category("Phidgets"), Description("The interface kit phidget component to skin.")]
		public InterfaceKit InterfaceKit
		{
			get
			{
				return ik;
			}
			set
			{
				// clear out current contents
				inputsPanel.SuspendLayout();
				// Layout stays suspended while controls are removed and rebuilt, and resumes
				// together at the end of the setter.
				outputsPanel.SuspendLayout();
				sensorsPanel.SuspendLayout();
				inputsPanel.Controls.Clear();
				outputsPanel.Controls.Clear();
				sensorsPanel.Controls.Clear();
				// All channel arrays are cleared so handlers that check for null ignore events
				// until new controls exist.
				outputCheckBoxes = null;
				inputLabels = null;
				sensorLabels = null;
				sensorChangeCountDown = null;
				inputChangeCountDown = null;
				sensorTrackBars = null;
				sensorTrackBarLabels = null;
				sensorComboBoxes = null;
				sensorMinTrackBars = null;
				sensorMaxTrackBars = null;

				// unhook event handlers
				if(null != ik)
				{
					// Unsubscribing from the old kit stops it from updating controls that now
					// belong to the new kit.
					ik.Attach -= ik_AttachHandler;
					ik.Detach -= ik_DetachHandler;
					ik.InputChange -= ik_InputChangeHandler;
					ik.OutputChange -= ik_OutputChangeHandler;
					ik.SensorChange -= ik_SensorChangeHandler;
				}

				// Null is allowed and leaves the skin empty, with the group boxes as they were.
				ik = value;

				// build new content
				if(null != ik)
				{
					ik.Attach += ik_AttachHandler;
					ik.Detach += ik_DetachHandler;
					ik.InputChange += ik_InputChangeHandler;
					ik.OutputChange += ik_OutputChangeHandler;
					ik.SensorChange += ik_SensorChangeHandler;
					// If the kit is already attached, no Attach event will come. The controls are
					// built here directly.
					if(ik.Attached)
					{
						// Runs on the caller's thread, so the setter must be used from the UI
						// thread.
						AttachInitialize();
					}
				}
				inputsPanel.ResumeLayout(true);
				outputsPanel.ResumeLayout(true);
				sensorsPanel.ResumeLayout(true);
			}
		}

		private delegate void AttachInitializeDelegate();
		/// <summary>
		/// Invoke blocks the event thread until AttachInitialize has finished on the UI thread.
		/// </summary>
		private void ik_Attach(object sender, EventArgs e)
		{
			// attach event is generated by a child thread 
			this.Invoke(new AttachInitializeDelegate(AttachInitialize));
		}
		/// <summary>
		/// Rebuilds every channel control from the kit's current output, input and sensor counts,
		/// so it expects ik to be non-null and attached and must run on the UI thread.
		/// </summary>
		private void AttachInitialize()
		{
			// clear out current contents
			inputsPanel.SuspendLayout();
			outputsPanel.SuspendLayout();
			sensorsPanel.SuspendLayout();
			inputsPanel.Controls.Clear();
			outputsPanel.Controls.Clear();
			sensorsPanel.Controls.Clear();
			outputCheckBoxes = null;
			inputLabels = null;
			sensorLabels = null;
			sensorChangeCountDown = null;
			sensorTrackBars = null;
			sensorTrackBarLabels = null;
			sensorComboBoxes = null;
			sensorMinTrackBars = null;
			sensorMaxTrackBars = null;
			inputChangeCountDown = null;

			// The group boxes start disabled in the designer and stay disabled while detached.
			outputsGroupBox.Enabled = true;
			inputsGroupBox.Enabled = true;
			sensorsGroupBox.Enabled = true;

			// build set of output check boxes
			outputCheckBoxes = new CheckBox[ik.Outputs.Count];
			for(int i = 0; i < outputCheckBoxes.Length; ++i)
			{
				String strIndex = i.ToString();
				CheckBox cb = new CheckBox();

				cb.Dock = DockStyle.Top;
				cb.Name = "outputCheckBox" + strIndex;
				// Tab order follows the output index, starting at 1.
				cb.TabIndex = i + 1;
				cb.Text = strIndex;

				// Hooked after Checked keeps its default of false, so building the boxes writes
				// nothing to the outputs.
				cb.CheckedChanged += outputCheckBox_CheckedChangedHandler;

				outputCheckBoxes[i] = cb;
			}
			outputsPanel.Controls.AddRange(outputCheckBoxes);

			// build set of input labels
			inputLabels = new Label[ik.Inputs.Count];
			for(int i = 0; i < inputLabels.Length; ++i)
			{
				String strIndex = i.ToString();
				Label label = new Label();

				label.Dock = DockStyle.Top;
				label.Name = "inputLabel" + strIndex;
				label.TabIndex = 0;
				label.Text = strIndex;
				label.TextAlign = ContentAlignment.MiddleCenter;

				inputLabels[i] = label;
			}
			inputsPanel.Controls.AddRange(inputLabels);
			// One countdown slot per input, matching inputLabels by index.
			inputChangeCountDown = new int[inputLabels.Length];

			// build set of sensor controls
			sensorTrackBars = new TrackBar[ik.Sensors.Count];
			sensorTrackBarLabels = new Label[ik.Sensors.Count];
			sensorComboBoxes = new ComboBox[ik.Sensors.Count];
			sensorMinTrackBars = new TrackBar[ik.Sensors.Count];
			sensorMaxTrackBars = new TrackBar[ik.Sensors.Count];
			sensorLabels = new Label[ik.Sensors.Count];
			for(int i = 0; i < sensorTrackBars.Length; ++i)
			{
				sensorTrackBars[i] = new TrackBar();
				sensorTrackBarLabels[i] = new Label();
				sensorComboBoxes[i] = new ComboBox();
				sensorMinTrackBars[i] = new TrackBar();
				sensorMaxTrackBars[i] = new TrackBar();
				sensorLabels[i] = new Label();

				TrackBar tb = sensorTrackBars[i];
				Label tbl = sensorTrackBarLabels[i];
				Label txt = sensorLabels[i];
				ComboBox comboBox = sensorComboBoxes[i];
				TrackBar minTrackBar = sensorMinTrackBars[i];
				
				// Rows are stacked by a default TrackBar height, so sensor i sits at i times that
				// height and all six controls of a row share its Top.
				sensorMaxTrackBars[i].Top  = minTrackBar.Top = comboBox.Top = txt.Top = tbl.Top = tb.Top = i * sensorTrackBars[i].Height;
				// Each control's left edge and width come from its column header in
				// sensorLabelsPanel, which keeps the columns under their headers.
				sensorMaxTrackBars[i].Left = lbl_Max.Left;
				sensorMaxTrackBars[i].Width = lbl_Max.Width;
				sensorMaxTrackBars[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;

				sensorMinTrackBars[i].Left = lbl_Min.Left;
				sensorMinTrackBars[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
				sensorMinTrackBars[i].Width = lbl_Min.Width;
				sensorMinTrackBars[i].Scroll += sensorMinTrackBars_ScrollHandler;
				sensorMaxTrackBars[i].Minimum = sensorMinTrackBars[i].Minimum = 0;
				sensorMaxTrackBars[i].Maximum = sensorMinTrackBars[i].Maximum = 1000;
				// TrackBar.Value throws ArgumentOutOfRangeException outside 0..1000, so the
				// sensor's normalize bounds must lie in that range.
				sensorMinTrackBars[i].Value = ik.Sensors[i].NormalizeMinimum;
				sensorMaxTrackBars[i].Value = ik.Sensors[i].NormalizeMaximum;
				sensorMaxTrackBars[i].TickFrequency = sensorMinTrackBars[i].TickFrequency = 250;
				sensorMaxTrackBars[i].Scroll += sensorMaxTrackBars_ScrollHandler;

				sensorComboBoxes[i].Left = lbl_Sensitivity.Left;
				sensorComboBoxes[i].Width = lbl_Sensitivity.Width;
				sensorComboBoxes[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;			
				sensorComboBoxes[i].Items.Add(Sensitivity.Low);
				sensorComboBoxes[i].Items.Add(Sensitivity.Medium);
				sensorComboBoxes[i].Items.Add(Sensitivity.High);
				// Index 1 is Medium, and setting it before the handler is hooked raises no write,
				// so the next line sends Medium's value 20 to the sensor; attaching therefore
				// resets every sensor to Medium.
				sensorComboBoxes[i].SelectedIndex = 1;
				ik.Sensors[i].Sensitivity = (int)(Sensitivity)sensorComboBoxes[i].SelectedItem;
				sensorComboBoxes[i].DropDownStyle = ComboBoxStyle.DropDownList;
				sensorComboBoxes[i].SelectedIndexChanged += sensorComboBoxes_SelectedIndexChangedHandler;

				String strIndex = i.ToString();
				// Attach the control to display the current sensor value
				sensorLabels[i].Width = 29;

				sensorLabels[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
				sensorLabels[i].Name = "sensorLabel" + strIndex;
				sensorLabels[i].Text = ik.Sensors[i].Value.ToString();
				sensorLabels[i].TextAlign = ContentAlignment.MiddleCenter;
				// With the header's right edge at 282 and a width of 29, the label starts at 253,
				// just right of the 253-pixel value slider.
				sensorLabels[i].Left = lbl_SensorValue.Right - sensorLabels[i].Width;
				sensorLabels[i].Height = sensorTrackBars[i].Height;

				// Attach the control to show the current sensor value graphically
				sensorTrackBars[i].Left = 0;
				sensorTrackBars[i].Width = lbl_SensorValue.Width - sensorLabels[i].Width;
				sensorTrackBars[i].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				sensorTrackBars[i].Minimum = 0;
				sensorTrackBars[i].Maximum = 1000;
				sensorTrackBars[i].TickFrequency = 50;
				// The sensor value must be within 0..1000 or setting Value throws.
				sensorTrackBars[i].Value = ik.Sensors[i].Value;
				// Disabled because this slider only displays the value; the user cannot drag it.
				sensorTrackBars[i].Enabled = false;
				sensorTrackBars[i].BringToFront();
			}
			
			sensorsPanel.Controls.AddRange(sensorTrackBars);
			sensorsPanel.Controls.AddRange(sensorComboBoxes);
			sensorsPanel.Controls.AddRange(sensorMinTrackBars);
			sensorsPanel.Controls.AddRange(sensorMaxTrackBars);
			sensorsPanel.Controls.AddRange(sensorLabels);
			// Created last, after all label arrays exist, so SensorChangeExecute and the timer
			// never index a countdown without a matching label.
			sensorChangeCountDown = new int[sensorLabels.Length];

			sensorsGroupBox.Enabled = true;
			inputsGroupBox.Enabled = true;
			outputsGroupBox.Enabled = true;
			inputsPanel.ResumeLayout(true);
			outputsPanel.ResumeLayout(true);
			sensorsPanel.ResumeLayout(true);

			// The Windows Forms timer defaults to a 100 ms interval, so a countdown of 10 fades
			// over about one second.
			changeSensorColorTimer.Enabled = true;
			InterfaceKitGroupBox.Text = "Interface Kit - Serial# " + ik.PhidgetDevice.SerialNumber;
		}
		// Initialize the form to a detached state
		private void DetachInitialize()
		{
			// Stopping the timer first keeps it from recolouring labels that are being reset.
			changeSensorColorTimer.Enabled = false;
			if(null != sensorLabels)
			{
				foreach(Label label in sensorLabels)
				{
					label.Enabled = false;
					label.Text = "---";
				}
			}
			if(null != inputLabels)
			{
				foreach(Label label in inputLabels)
				{
					label.BackColor = SystemColors.Control;
					label.Enabled = false;
				}
			}
			if(null != outputCheckBoxes)
			{
				foreach(CheckBox cb in outputCheckBoxes)
				{
					// Unchecking raises CheckedChanged, which passes false to the matching output
					// through outputCheckBox_CheckedChanged.
					cb.Checked = false;
					cb.Enabled = false;
				}
			}
			if(null != sensorLabels)
			{
				foreach(Label label in sensorLabels)
				{
					label.BackColor = SystemColors.Control;
					label.Enabled = false;
				}
			}
			sensorsGroupBox.Enabled = false;
			inputsGroupBox.Enabled = false;
			outputsGroupBox.Enabled = false;
			if(null != inputChangeCountDown)
			{
				inputChangeCountDown.Initialize();
			}
			if(null != sensorChangeCountDown)
			{
				sensorChangeCountDown.Initialize();
			}
			InterfaceKitGroupBox.Text = "Interface Kit - Not Attached";
		}
		private delegate void DetachInitializeDelegate();
		/// <summary>
		/// Invoke marshals the reset onto the UI thread and waits for it.
		/// </summary>
		private void ik_Detach(object sender, EventArgs e)
		{
			// detach event is generated by a child thread
			this.Invoke(new DetachInitializeDelegate(DetachInitialize));
		}

		private delegate void InputChangeExecuteDelegate(BitStateChangeEventArgs e);
		/// <summary>
		/// Input labels turn coral while the input is on and go back to the control colour when it
		/// is off, with no fade.
		/// </summary>
		private void InputChangeExecute(BitStateChangeEventArgs e)
		{
			// Events for indexes beyond the built labels, or before any controls exist, are
			// ignored.
			if(null != inputLabels && e.Index < inputLabels.Length)
			{
				if(e.State)
					inputLabels[e.Index].BackColor = Color.Coral;
				else
					inputLabels[e.Index].BackColor = SystemColors.Control;
			}
		}
		private void ik_InputChange(object sender, BitStateChangeEventArgs e)
		{
			// input change event is generated by a child thread
			InputChangeExecuteDelegate inputChangeExecute = new InputChangeExecuteDelegate(InputChangeExecute);
			// Invoke takes the delegate's argument in an object array.
			Object [] args = {e};
			this.Invoke(inputChangeExecute, args);
		}

		private delegate void OutputChangeExecuteDelegate(BitStateChangeEventArgs e);
		private void OutputChangeExecute(BitStateChangeEventArgs e)
		{
			// Setting Checked here raises CheckedChanged, so outputCheckBox_CheckedChanged writes the
			// same state back to the output.
			if(null != outputCheckBoxes && e.Index < outputCheckBoxes.Length)
			{
				// Setting Checked to the value it already has raises no CheckedChanged, so an
				// unchanged state is not written again.
				outputCheckBoxes[e.Index].Checked = e.State;
			}
		}
		private void ik_OutputChange(object sender, BitStateChangeEventArgs e)
		{
			// output change event is generated by a child thread
			OutputChangeExecuteDelegate outputChangeExecute = new OutputChangeExecuteDelegate(OutputChangeExecute);
			Object [] args = {e};
			this.Invoke(outputChangeExecute, args);
		}
		private delegate void SensorChangeExecuteDelegate(IndexSensorChangeEventArgs e);
		private void SensorChangeExecute(IndexSensorChangeEventArgs e)
		{
			// sensorTrackBars and sensorChangeCountDown are built at the same time as
			// sensorLabels, so one length check covers all three.
			if(null != sensorLabels && e.Index < sensorLabels.Length)
			{
				sensorLabels[e.Index].Text = e.Value.ToString();
				// Throws if the reported value is outside the slider's 0..1000 range.
				sensorTrackBars[e.Index].Value = e.Value;

				// start change color count down
				sensorChangeCountDown[e.Index] = 10;
			}
		}
		private void ik_SensorChange(object sender, IndexSensorChangeEventArgs e)
		{
			// sensor change event is generated by a child thread
			SensorChangeExecuteDelegate sensorChangeExecute = new SensorChangeExecuteDelegate(SensorChangeExecute);
			Object [] args = {e};
			this.Invoke(sensorChangeExecute, args);
		}

		// Blends two colors together by a specified ratio
		private static Color BlendColors(Color c1, Color c2, int a, int d)
		{
			// a weights c1 and d minus a weights c2, so a must be between 0 and d and d must be
			// non-zero; otherwise a colour part falls outside 0..255 and FromArgb throws, or the
			// division fails. With a of 9 and d of 10, the result is 90 percent c1.
			int ao = d - a;

			return Color.FromArgb((a * c1.R + ao * c2.R)/d,
				(a * c1.G + ao * c2.G) / d,
				(a * c1.B + ao * c2.B) / d);
		}
		// color change count down timer
		private void changeSensorColorTimer_Tick(object sender, EventArgs e)
		{
			// Runs on the UI thread, so it can set BackColor directly.
			Color c;
			if(null != sensorChangeCountDown)
			{
				for(int i = 0; i < sensorChangeCountDown.Length; ++i)
				{
					if(0 != sensorChangeCountDown[i])
					{
						// Decrement returns the new value, so a fresh countdown of 10 blends at
						// 9/10 coral, and the last tick blends at 0/10, which is exactly the
						// control colour and leaves the slot at 0 so it is skipped afterwards.
						c = BlendColors(Color.Coral, SystemColors.Control, Interlocked.Decrement(ref sensorChangeCountDown[i]), 10);
						sensorLabels[i].BackColor = c;
					}
				}
			}
			if(null != inputChangeCountDown)
			{
				for(int i = 0; i < inputChangeCountDown.Length; ++i)
				{
					if(0 != inputChangeCountDown[i])
					{
						c = BlendColors(Color.Coral, SystemColors.Control, Interlocked.Decrement(ref inputChangeCountDown[i]), 10);
						inputLabels[i].BackColor = c;
					}
				}
			}
		}
		// Detects changes of the output check boxes and synchronizes
		// the digital output object with the associated check boxes.
		private void outputCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Outputs is read before checking the sender, so events raised while no kit is set do
			// nothing.
			if(null != outputCheckBoxes && null != ik && null != ik.Outputs)
			{
				for(int i = 0; i < outputCheckBoxes.Length; ++i)
				{
					// Figure out which checkbox is changing by comparing the object
					// constructing the event to all checkboxes.
					if(sender == outputCheckBoxes[i])
					{
						// The checkbox is found by comparing references, and its index is the
						// output index.
						ik.Outputs[i].State = outputCheckBoxes[i].Checked;
					}
				}
			}
		}

		/// <summary>
		/// Each member's numeric value is the sensitivity written to the sensor: Low 60, Medium 20,
		/// High 1.
		/// </summary>
		private enum Sensitivity
		{
			Low=60,
			Medium=20,
			High=1
		}
		/// <summary>
		/// The combo items are boxed enum values, so SelectedItem unboxes to Sensitivity and casts
		/// to its number.
		/// </summary>
		private void sensorComboBoxes_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(null != sensorComboBoxes && null != ik && null != ik.Sensors)
			{
				for(int i = 0; i < sensorComboBoxes.Length; ++i)
				{
					if(sender == sensorComboBoxes[i])
					{
						ik.Sensors[i].Sensitivity = (int)(Sensitivity)sensorComboBoxes[i].SelectedItem;
					}
				}
			}
		}

		/// <summary>
		/// The minimum slider is clamped so it never exceeds the maximum slider of the same row.
		/// </summary>
		private void sensorMinTrackBars_Scroll(object sender, EventArgs e)
		{
			if(null != sensorMinTrackBars && null != ik && null != ik.Sensors)
			{
				for(int i = 0; i < sensorMinTrackBars.Length; ++i)
				{
					if(sender == sensorMinTrackBars[i])
					{
                        if (sensorMinTrackBars[i].Value >= sensorMaxTrackBars[i].Value)
                            sensorMinTrackBars[i].Value = sensorMaxTrackBars[i].Value;                        
                        
						// The sensor receives one less than the slider shows, floored at 0: a
						// slider at 500 writes 499, and a slider at 0 writes 0.
						if (sensorMinTrackBars[i].Value - 1 < 0)
							ik.Sensors[i].NormalizeMinimum = 0;
						else
							ik.Sensors[i].NormalizeMinimum = sensorMinTrackBars[i].Value - 1;

						// The tooltip shows the slider position, not the value written to the
						// sensor.
						toolTip1.SetToolTip(sensorMinTrackBars[i], sensorMinTrackBars[i].Value.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Mirrors the minimum handler: the maximum slider cannot drop below the row's minimum
		/// slider.
		/// </summary>
		private void sensorMaxTrackBars_Scroll(object sender, EventArgs e)
		{
            if (null != sensorMaxTrackBars && null != ik && null != ik.Sensors)
            {
                for (int i = 0; i < sensorMaxTrackBars.Length; ++i)
                {
                    if (sender == sensorMaxTrackBars[i])
                    {
                        if (sensorMaxTrackBars[i].Value <= sensorMinTrackBars[i].Value)
                            sensorMaxTrackBars[i].Value = sensorMinTrackBars[i].Value;

                        // The sensor receives one more than the slider shows, capped at 1000: 999
                        // and 1000 both write 1000. With both sliders at 500, the sensor range is
                        // 499..501, so it is never zero-width.
                        if (sensorMaxTrackBars[i].Value + 1 > 1000)
                            ik.Sensors[i].NormalizeMaximum = 1000;
                        else
							ik.Sensors[i].NormalizeMaximum = sensorMaxTrackBars[i].Value + 1;

                        toolTip1.SetToolTip(sensorMaxTrackBars[i], sensorMaxTrackBars[i].Value.ToString());
                    }
                }
            }
		}

		private void sensorsPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {

		}
	}
}
