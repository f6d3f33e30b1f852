/*
 * Shows an RFID component in a WinForms control and lets the user change its settings. Assigning
 * the RFID property hooks the component's Attach, Detach and Tag events. Each event is passed to
 * the UI thread through Invoke. There, AttachExecute enables the panel and copies the output
 * states and delay settings from the device. DetachExecute disables the panel and clears it.
 * TagExecute updates the tag readout, but only after an attach has set initialized. Going the
 * other way, output check box clicks, the delay check box and the delay spin box write their
 * values back to the device.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// User control that shows GUI API and allows manipulation of the RFID Phidget
	/// </summary>
	public class RFIDSkin : System.Windows.Forms.UserControl, IPhidgetComponentSkin
	{
		private System.Windows.Forms.Label lblTag;
		private System.Windows.Forms.Label lblTimesSeen;
		private System.Windows.Forms.GroupBox rfidGroupBox;
		private System.Windows.Forms.CheckBox checkBoxOutput0;
		private System.Windows.Forms.CheckBox checkBoxOutput1;
		private System.Windows.Forms.CheckBox checkBoxOutput2;
		private System.Windows.Forms.CheckBox checkBoxOutput3;
		private System.Windows.Forms.GroupBox groupBoxControls;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox groupBoxTag;
		private System.Windows.Forms.GroupBox groupBoxDelay;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown numericUpDownDelay;
		private System.Windows.Forms.Label lblDateSeen;
		private System.Windows.Forms.ListBox listBoxDetectedItems;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBoxUseDelay;
		private System.Windows.Forms.Button buttonClear;

		/// <summary>
		/// Counts consecutive reads of lastTagSeen. For the reads A, A, B it shows 1, 2, then 1,
		/// because a different tag resets the count before it is incremented.
		/// </summary>
		private int timesSeen;
		private string lastTagSeen;
		/// <summary>
		/// Set true at the end of AttachExecute and false in DetachExecute. While it is false,
		/// rfid_Tag drops incoming tag events.
		/// </summary>
		private bool initialized = false;
		private RFID rfid;
		/// <summary>
		/// These delegates are created once, in the constructor, so the RFID setter can remove the
		/// same instances with -= that it added with +=.
		/// </summary>
		EventHandler rfid_AttachHandler;
		EventHandler rfid_DetachHandler;
		RFIDTagEventHandler rfid_TagHandler;

		/// <summary>
		/// Constructor.  Inits the components and assigns member variables.
		/// </summary>
		public RFIDSkin()
		{
			InitializeComponent();
			rfid_AttachHandler = new EventHandler(rfid_Attach);
			rfid_DetachHandler = new EventHandler(rfid_Detach);
			rfid_TagHandler = new RFIDTagEventHandler(rfid_Tag);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Disposing this control also disposes whatever RFID component is currently assigned
			// to it.
			if (disposing) {
				if (rfid != null)
					rfid.Dispose();
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lblTag = new System.Windows.Forms.Label();
			this.lblTimesSeen = new System.Windows.Forms.Label();
			this.rfidGroupBox = new System.Windows.Forms.GroupBox();
			this.checkBoxUseDelay = new System.Windows.Forms.CheckBox();
			this.groupBoxDelay = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.numericUpDownDelay = new System.Windows.Forms.NumericUpDown();
			this.groupBoxTag = new System.Windows.Forms.GroupBox();
			this.buttonClear = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.listBoxDetectedItems = new System.Windows.Forms.ListBox();
			this.lblDateSeen = new System.Windows.Forms.Label();
			this.groupBoxControls = new System.Windows.Forms.GroupBox();
			this.checkBoxOutput3 = new System.Windows.Forms.CheckBox();
			this.checkBoxOutput2 = new System.Windows.Forms.CheckBox();
			this.checkBoxOutput1 = new System.Windows.Forms.CheckBox();
			this.checkBoxOutput0 = new System.Windows.Forms.CheckBox();
			this.rfidGroupBox.SuspendLayout();
			this.groupBoxDelay.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).BeginInit();
			this.groupBoxTag.SuspendLayout();
			this.groupBoxControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTag
			// 
			this.lblTag.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblTag.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTag.Location = new System.Drawing.Point(16, 24);
			this.lblTag.Name = "lblTag";
			this.lblTag.Size = new System.Drawing.Size(278, 24);
			this.lblTag.TabIndex = 0;
			this.lblTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblTimesSeen
			// 
			this.lblTimesSeen.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblTimesSeen.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTimesSeen.Location = new System.Drawing.Point(16, 56);
			this.lblTimesSeen.Name = "lblTimesSeen";
			this.lblTimesSeen.Size = new System.Drawing.Size(278, 16);
			this.lblTimesSeen.TabIndex = 3;
			this.lblTimesSeen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rfidGroupBox
			// 
			this.rfidGroupBox.Controls.Add(this.checkBoxUseDelay);
			this.rfidGroupBox.Controls.Add(this.groupBoxDelay);
			this.rfidGroupBox.Controls.Add(this.groupBoxTag);
			this.rfidGroupBox.Controls.Add(this.groupBoxControls);
			this.rfidGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rfidGroupBox.Enabled = false;
			this.rfidGroupBox.Location = new System.Drawing.Point(0, 0);
			this.rfidGroupBox.Name = "rfidGroupBox";
			this.rfidGroupBox.Size = new System.Drawing.Size(512, 248);
			this.rfidGroupBox.TabIndex = 4;
			this.rfidGroupBox.TabStop = false;
			this.rfidGroupBox.Text = "RFID - Not Attached";
			// 
			// checkBoxUseDelay
			// 
			this.checkBoxUseDelay.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.checkBoxUseDelay.Location = new System.Drawing.Point(336, 128);
			this.checkBoxUseDelay.Name = "checkBoxUseDelay";
			this.checkBoxUseDelay.Size = new System.Drawing.Size(16, 16);
			this.checkBoxUseDelay.TabIndex = 4;
			this.checkBoxUseDelay.CheckedChanged += new System.EventHandler(this.checkBoxUseDelay_CheckedChanged);
			// 
			// groupBoxDelay
			// 
			this.groupBoxDelay.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.groupBoxDelay.Controls.Add(this.label1);
			this.groupBoxDelay.Controls.Add(this.numericUpDownDelay);
			this.groupBoxDelay.Enabled = false;
			this.groupBoxDelay.Location = new System.Drawing.Point(328, 128);
			this.groupBoxDelay.Name = "groupBoxDelay";
			this.groupBoxDelay.Size = new System.Drawing.Size(176, 112);
			this.groupBoxDelay.TabIndex = 6;
			this.groupBoxDelay.TabStop = false;
			this.groupBoxDelay.Text = "     Delay";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(80, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 24);
			this.label1.TabIndex = 1;
			this.label1.Text = "Seconds";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numericUpDownDelay
			// 
			this.numericUpDownDelay.DecimalPlaces = 1;
			this.numericUpDownDelay.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.numericUpDownDelay.Increment = new System.Decimal(new int[] {
																				 1,
																				 0,
																				 0,
																				 65536});
			this.numericUpDownDelay.Location = new System.Drawing.Point(8, 32);
			this.numericUpDownDelay.Name = "numericUpDownDelay";
			this.numericUpDownDelay.Size = new System.Drawing.Size(64, 26);
			this.numericUpDownDelay.TabIndex = 0;
			this.numericUpDownDelay.Value = new System.Decimal(new int[] {
																			 1,
																			 0,
																			 0,
																			 0});
			this.numericUpDownDelay.ValueChanged += new System.EventHandler(this.numericUpDownDelay_ValueChanged);
			// 
			// groupBoxTag
			// 
			this.groupBoxTag.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBoxTag.Controls.Add(this.buttonClear);
			this.groupBoxTag.Controls.Add(this.label2);
			this.groupBoxTag.Controls.Add(this.listBoxDetectedItems);
			this.groupBoxTag.Controls.Add(this.lblDateSeen);
			this.groupBoxTag.Controls.Add(this.lblTimesSeen);
			this.groupBoxTag.Controls.Add(this.lblTag);
			this.groupBoxTag.Location = new System.Drawing.Point(8, 16);
			this.groupBoxTag.Name = "groupBoxTag";
			this.groupBoxTag.Size = new System.Drawing.Size(312, 224);
			this.groupBoxTag.TabIndex = 5;
			this.groupBoxTag.TabStop = false;
			this.groupBoxTag.Text = "Tags";
			// 
			// buttonClear
			// 
			this.buttonClear.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonClear.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.buttonClear.Location = new System.Drawing.Point(232, 102);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(64, 18);
			this.buttonClear.TabIndex = 8;
			this.buttonClear.Text = "Clear";
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(16, 104);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(176, 16);
			this.label2.TabIndex = 7;
			this.label2.Text = "Detected RFID Tags:";
			// 
			// listBoxDetectedItems
			// 
			this.listBoxDetectedItems.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.listBoxDetectedItems.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listBoxDetectedItems.ItemHeight = 14;
			this.listBoxDetectedItems.Location = new System.Drawing.Point(16, 124);
			this.listBoxDetectedItems.Name = "listBoxDetectedItems";
			this.listBoxDetectedItems.Size = new System.Drawing.Size(280, 88);
			this.listBoxDetectedItems.TabIndex = 6;
			// 
			// lblDateSeen
			// 
			this.lblDateSeen.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblDateSeen.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDateSeen.Location = new System.Drawing.Point(16, 72);
			this.lblDateSeen.Name = "lblDateSeen";
			this.lblDateSeen.Size = new System.Drawing.Size(280, 16);
			this.lblDateSeen.TabIndex = 4;
			// 
			// groupBoxControls
			// 
			this.groupBoxControls.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.groupBoxControls.Controls.Add(this.checkBoxOutput3);
			this.groupBoxControls.Controls.Add(this.checkBoxOutput2);
			this.groupBoxControls.Controls.Add(this.checkBoxOutput1);
			this.groupBoxControls.Controls.Add(this.checkBoxOutput0);
			this.groupBoxControls.Enabled = false;
			this.groupBoxControls.Location = new System.Drawing.Point(328, 16);
			this.groupBoxControls.Name = "groupBoxControls";
			this.groupBoxControls.Size = new System.Drawing.Size(176, 104);
			this.groupBoxControls.TabIndex = 4;
			this.groupBoxControls.TabStop = false;
			this.groupBoxControls.Text = "Controls";
			// 
			// checkBoxOutput3
			// 
			this.checkBoxOutput3.Location = new System.Drawing.Point(8, 72);
			this.checkBoxOutput3.Name = "checkBoxOutput3";
			this.checkBoxOutput3.Size = new System.Drawing.Size(152, 16);
			this.checkBoxOutput3.TabIndex = 3;
			this.checkBoxOutput3.Text = "Output 3: Activate reader";
			this.checkBoxOutput3.CheckedChanged += new System.EventHandler(this.checkBoxOutput3_CheckedChanged);
			this.checkBoxOutput3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.checkBoxOutput3_MouseUp);
			// 
			// checkBoxOutput2
			// 
			this.checkBoxOutput2.Location = new System.Drawing.Point(8, 56);
			this.checkBoxOutput2.Name = "checkBoxOutput2";
			this.checkBoxOutput2.Size = new System.Drawing.Size(152, 16);
			this.checkBoxOutput2.TabIndex = 2;
			this.checkBoxOutput2.Text = "Output 2: Internal LED";
			this.checkBoxOutput2.CheckedChanged += new System.EventHandler(this.checkBoxOutput2_CheckedChanged);
			this.checkBoxOutput2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.checkBoxOutput2_MouseUp);
			// 
			// checkBoxOutput1
			// 
			this.checkBoxOutput1.Location = new System.Drawing.Point(8, 40);
			this.checkBoxOutput1.Name = "checkBoxOutput1";
			this.checkBoxOutput1.Size = new System.Drawing.Size(144, 16);
			this.checkBoxOutput1.TabIndex = 1;
			this.checkBoxOutput1.Text = "Output 1: External LED";
			this.checkBoxOutput1.CheckedChanged += new System.EventHandler(this.checkBoxOutput1_CheckedChanged);
			this.checkBoxOutput1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.checkBoxOutput1_MouseUp);
			// 
			// checkBoxOutput0
			// 
			this.checkBoxOutput0.Location = new System.Drawing.Point(8, 24);
			this.checkBoxOutput0.Name = "checkBoxOutput0";
			this.checkBoxOutput0.Size = new System.Drawing.Size(144, 16);
			this.checkBoxOutput0.TabIndex = 0;
			this.checkBoxOutput0.Text = "Output 0: +5V";
			this.checkBoxOutput0.CheckedChanged += new System.EventHandler(this.checkBoxOutput0_CheckedChanged);
			this.checkBoxOutput0.MouseUp += new System.Windows.Forms.MouseEventHandler(this.checkBoxOutput0_MouseUp);
			// 
			// RFIDSkin
			// 
			this.Controls.Add(this.rfidGroupBox);
			this.Name = "RFIDSkin";
			this.Size = new System.Drawing.Size(512, 248);
			this.rfidGroupBox.ResumeLayout(false);
			this.groupBoxDelay.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).EndInit();
			this.groupBoxTag.ResumeLayout(false);
			this.groupBoxControls.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The phidgetComponent property exists for compatibility with the 
		/// PhidgetRadar2D, which has either 1042 or 1045-specific skins.  It returns
		/// a reference to the member variable.
		/// </summary>
		[Browsable(false)]
		public PhidgetComponent PhidgetComponent
		{
			get
			{
				return rfid;
			}
			set
			{
				// A component that is not an RFID becomes null here, which only unhooks the old one.
				this.RFID = value as RFID;
			}
		}

		/// <summary>
		/// Public property to set the RFID component that will provide data to the GUI.
		/// </summary>
		[Description("The rfid phidget component to skin."),
		Category("Phidgets")]
		public RFID RFID
		{
			get
			{
				return rfid;
			}
			set
			{
				// Unsubscribe from any previous component, and subscribe
				// to the new one.
				if (null != rfid) 
				{
					// Unhooking the stored handler instances stops the previous component from
					// updating this control.
					rfid.Attach -= rfid_AttachHandler;
					rfid.Detach -= rfid_DetachHandler;
					rfid.Tag -= rfid_TagHandler;
				}

				rfid = value;

				if (null != rfid) 
				{
					rfid.Attach += rfid_AttachHandler;
					rfid.Detach += rfid_DetachHandler;
					rfid.Tag += rfid_TagHandler;

					// Manually run the attach update in case we
					// already missed the attach message.
					if (rfid.Attached)
					{
						// The event hooks are already in place, so a later Attach event runs
						// AttachExecute again.
						AttachExecute ();
					}
				}
			}
		}

		/// <summary>
		/// These delegate types wrap the Execute methods so they can be passed to Control.Invoke.
		/// </summary>
		private delegate void AttachExecuteDelegate();
		private void AttachExecute()
		{
			rfidGroupBox.Enabled = true;
			groupBoxControls.Enabled = true;

			// With four outputs, the check boxes mirror the device's output states. With any other
			// count, the Controls group is disabled and every box is unchecked.
			if (rfid.getNumberOfOutputs() == 4)
			{
				groupBoxControls.Enabled = true;
				checkBoxOutput0.Checked = rfid.Outputs[0].State;
				checkBoxOutput1.Checked = rfid.Outputs[1].State;
				checkBoxOutput2.Checked = rfid.Outputs[2].State;
				checkBoxOutput3.Checked = rfid.Outputs[3].State;
			}
			else
			{
				groupBoxControls.Enabled = false;
				checkBoxOutput0.Checked = false;
				checkBoxOutput1.Checked = false;
				checkBoxOutput2.Checked = false;
				checkBoxOutput3.Checked = false;
			}

			rfidGroupBox.Text = "RFID - Serial# " + rfid.PhidgetDevice.SerialNumber.ToString();
			lblTag.Text = "Tag:";
			lblTimesSeen.Text = "Occurrence:";
			lblDateSeen.Text = "Last detection:";

			// Setting Value raises ValueChanged, which writes the same delay back to the device. A
			// device value outside the spin box range makes this assignment throw. It comes before
			// the check box, whose handler writes the spin box's delay to the device.
			numericUpDownDelay.Value = (decimal)rfid.DelayTime;
			// Setting Checked raises CheckedChanged only when the value actually changes. That
			// handler then enables or disables the delay group and writes both delay settings to
			// the device.
			checkBoxUseDelay.Checked = rfid.UseDelayTime;

			initialized = true;
		}

		private void rfid_Attach(object sender, System.EventArgs e)
		{
			// Invoke blocks the event's thread until AttachExecute has run on the thread that owns
			// this control, which is the only thread allowed to touch its child controls.
			this.Invoke (new AttachExecuteDelegate(AttachExecute));
		}

		private delegate void DetachExecuteDelegate();
		private void DetachExecute()
		{
			initialized = false;
			rfidGroupBox.Text = "RFID - Not Attached";
			rfidGroupBox.Enabled = false;
			lblTag.Text = "Detached";
			lblTimesSeen.Text = "";
			lblDateSeen.Text = "";
			// timesSeen and lastTagSeen are kept, so a tag read again after reattaching continues
			// its earlier count.
			listBoxDetectedItems.Items.Clear();
		}

		private void rfid_Detach(object sender, System.EventArgs e)
		{
			this.Invoke (new DetachExecuteDelegate(DetachExecute));
		}

		private delegate void TagExecuteDelegate(RFIDTagEventArgs e);
		private void TagExecute(RFIDTagEventArgs e)
		{
			lblTag.Text = "Tag:    " + e.Tag;
			if (e.Tag != lastTagSeen)
			{
				timesSeen = 0;
				lastTagSeen = e.Tag;
			}
			timesSeen++;
			lblTimesSeen.Text = "Occurrence: \t" + timesSeen.ToString();
			lblDateSeen.Text = "Last detection: \t" + DateTime.Now.ToString();

			// Contains compares tag strings, so each distinct tag is listed once until Clear or a
			// detach empties the list.
			if(!listBoxDetectedItems.Items.Contains(e.Tag))
				listBoxDetectedItems.Items.Add(e.Tag);
		}

		private void rfid_Tag(object sender, RFIDTagEventArgs e)
		{
			// The tag arguments are passed to Invoke as an object array, matching the single
			// parameter of TagExecuteDelegate.
			if(initialized)
				this.Invoke (new TagExecuteDelegate(TagExecute), new object[]{e} );
		}

		// Event handlers for GUI manipulation of control state.
		private void checkBoxOutput0_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void checkBoxOutput1_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void checkBoxOutput2_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void checkBoxOutput3_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void checkBoxUseDelay_CheckedChanged(object sender, System.EventArgs e)
		{
			groupBoxDelay.Enabled =checkBoxUseDelay.Checked;
			rfid.UseDelayTime = checkBoxUseDelay.Checked;
			// Decimal.ToString and float.Parse both use the current culture, so for example 1.5
			// becomes "1.5" and then 1.5f.
			rfid.DelayTime = float.Parse(numericUpDownDelay.Value.ToString());
		}

		private void numericUpDownDelay_ValueChanged(object sender, System.EventArgs e)
		{

			// Every change, including each 0.1 step of the spin arrows, writes the delay to the
			// device immediately, whether or not the delay check box is checked.
			rfid.DelayTime = float.Parse(numericUpDownDelay.Value.ToString());
		}

		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			// Only the list is emptied; the occurrence counter and the last-tag labels keep their
			// values.
			listBoxDetectedItems.Items.Clear();
		}

		private void checkBoxOutput0_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Output states are sent to the device here on MouseUp rather than in CheckedChanged,
			// so Checked values set in code, as in AttachExecute, are never written back. Only
			// mouse clicks reach the device.
			rfid.setOutputState (0, checkBoxOutput0.Checked);
		}

		private void checkBoxOutput1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			rfid.setOutputState (1, checkBoxOutput1.Checked);
		}

		private void checkBoxOutput2_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			rfid.setOutputState (2, checkBoxOutput2.Checked);
		}

		private void checkBoxOutput3_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			rfid.setOutputState (3, checkBoxOutput3.Checked);
		}		
	}
}
