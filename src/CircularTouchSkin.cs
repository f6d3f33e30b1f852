/*
 * A Windows Forms control that shows the live state of an InterfaceKit used as a circular touch
 * sensor. Assigning the InterfaceKit property moves the event subscriptions from the old kit to
 * the new one. Each device event is passed to the UI thread through Invoke. Input changes recolour
 * the near and touch indicators and the position marker, and they time each touch. Sensor 0
 * readings update the stored angle and the direction arrows. The Paint handler of label1 then
 * draws the ring and a marker that is rotated by the angle correction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MeldaRel.SharedPhidgets
{
	public class CircularTouchSkin : System.Windows.Forms.UserControl, IPhidgetComponentSkin
	{
		private System.Windows.Forms.Timer changeSensorColorTimer;
		private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox InterfaceKitGroupBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelPosition;
        private System.Windows.Forms.Label labelDateTime;
        private System.Windows.Forms.Label labelFingerNear;
        private System.Windows.Forms.Label labelFingerTouch;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelTouchDuration;
        private System.Windows.Forms.Label labelTouchDur;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelLeft;
        private Label labelRight;
        /// <summary>
        /// Marker angle in radians. SensorChangeExecute writes it and label1_Paint reads it.
        /// </summary>
        private float currentPosition = 0.0f;
        Pen penCircle = new Pen(Color.FromArgb(200, Color.Gray), 30);
        /// <summary>
        /// Its colour follows the latest input event, so the marker shows near, touch or idle
        /// state. Dispose releases it.
        /// </summary>
        Pen penPosition = new Pen(Color.FromArgb(200, Color.Silver), 10);
        /// <summary>
        /// Set when a touch starts and read when that touch ends to compute its duration.
        /// </summary>
        private DateTime lastTouch;
        private NumericUpDown numericUpDown;
        private Label label5;
        private CheckBox checkBoxMirror;

		public CircularTouchSkin()
		{
            InitializeComponent();
            // The handlers are kept in fields so the InterfaceKit setter can add and remove these
            // same instances.
            ik_AttachHandler = new EventHandler(ik_Attach);
            ik_DetachHandler = new EventHandler(ik_Detach);
            ik_InputChangeHandler = new BitStateChangeEventHandler(ik_InputChange);
            ik_OutputChangeHandler = new BitStateChangeEventHandler(ik_OutputChange);
            ik_SensorChangeHandler = new IndexSensorChangeEventHandler(ik_SensorChange);
		}

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The control disposes the kit it was given, so that kit must not be used after
                // this control is disposed.
                if (ik != null)
                    ik.Dispose();
                penCircle.Dispose();
                penPosition.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Skin Creator
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.InterfaceKitGroupBox = new System.Windows.Forms.GroupBox();
            this.checkBoxMirror = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.numericUpDown = new System.Windows.Forms.NumericUpDown();
            this.labelRight = new System.Windows.Forms.Label();
            this.labelLeft = new System.Windows.Forms.Label();
            this.labelTouchDur = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelDateTime = new System.Windows.Forms.Label();
            this.labelPosition = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelFingerTouch = new System.Windows.Forms.Label();
            this.labelFingerNear = new System.Windows.Forms.Label();
            this.labelTouchDuration = new System.Windows.Forms.Label();
            this.changeSensorColorTimer = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.InterfaceKitGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // changeSensorColorTimer
            // 
            this.changeSensorColorTimer.Tick += new System.EventHandler(this.changeSensorColorTimer_Tick);
            // 
            // InterfaceKitGroupBox
            // 
            this.InterfaceKitGroupBox.Controls.Add(this.checkBoxMirror);
            this.InterfaceKitGroupBox.Controls.Add(this.label5);
            this.InterfaceKitGroupBox.Controls.Add(this.numericUpDown);
            this.InterfaceKitGroupBox.Controls.Add(this.labelRight);
            this.InterfaceKitGroupBox.Controls.Add(this.labelLeft);
            this.InterfaceKitGroupBox.Controls.Add(this.labelTouchDur);
            this.InterfaceKitGroupBox.Controls.Add(this.label2);
            this.InterfaceKitGroupBox.Controls.Add(this.label1);
            this.InterfaceKitGroupBox.Controls.Add(this.labelDateTime);
            this.InterfaceKitGroupBox.Controls.Add(this.labelPosition);
            this.InterfaceKitGroupBox.Controls.Add(this.label4);
            this.InterfaceKitGroupBox.Controls.Add(this.label3);
            this.InterfaceKitGroupBox.Controls.Add(this.labelFingerTouch);
            this.InterfaceKitGroupBox.Controls.Add(this.labelFingerNear);
            this.InterfaceKitGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.InterfaceKitGroupBox.Location = new System.Drawing.Point(0, 0);
            this.InterfaceKitGroupBox.Name = "InterfaceKitGroupBox";
            this.InterfaceKitGroupBox.Size = new System.Drawing.Size(272, 408);
            this.InterfaceKitGroupBox.TabIndex = 6;
            this.InterfaceKitGroupBox.TabStop = false;
            this.InterfaceKitGroupBox.Text = "Circular Touch - Not Attached";
            this.InterfaceKitGroupBox.Enter += new System.EventHandler(this.InterfaceKitGroupBox_Enter);
            // 
            // checkBoxMirror
            // 
            this.checkBoxMirror.Location = new System.Drawing.Point(184, 64);
            this.checkBoxMirror.Name = "checkBoxMirror";
            this.checkBoxMirror.Size = new System.Drawing.Size(64, 16);
            this.checkBoxMirror.TabIndex = 14;
            this.checkBoxMirror.Text = "Mirror";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(24, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 16);
            this.label5.TabIndex = 13;
            this.label5.Text = "Angle correction:";
            // 
            // numericUpDown
            // 
            this.numericUpDown.Location = new System.Drawing.Point(128, 64);
            this.numericUpDown.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.numericUpDown.Name = "numericUpDown";
            this.numericUpDown.Size = new System.Drawing.Size(48, 20);
            this.numericUpDown.TabIndex = 12;
            this.numericUpDown.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // labelRight
            // 
            this.labelRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRight.BackColor = System.Drawing.Color.Gainsboro;
            this.labelRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRight.Location = new System.Drawing.Point(232, 32);
            this.labelRight.Name = "labelRight";
            this.labelRight.Size = new System.Drawing.Size(24, 24);
            this.labelRight.TabIndex = 11;
            this.labelRight.Text = ">";
            this.labelRight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelLeft
            // 
            this.labelLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLeft.BackColor = System.Drawing.Color.Gainsboro;
            this.labelLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLeft.Location = new System.Drawing.Point(200, 32);
            this.labelLeft.Name = "labelLeft";
            this.labelLeft.Size = new System.Drawing.Size(24, 24);
            this.labelLeft.TabIndex = 10;
            this.labelLeft.Text = "<";
            this.labelLeft.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelTouchDur
            // 
            this.labelTouchDur.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelTouchDur.Location = new System.Drawing.Point(128, 120);
            this.labelTouchDur.Name = "labelTouchDur";
            this.labelTouchDur.Size = new System.Drawing.Size(128, 16);
            this.labelTouchDur.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(24, 120);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.TabIndex = 8;
            this.label2.Text = "Touch duration:";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(16, 152);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 240);
            this.label1.TabIndex = 7;
            this.label1.Paint += new System.Windows.Forms.PaintEventHandler(this.label1_Paint);
            // 
            // labelDateTime
            // 
            this.labelDateTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDateTime.Location = new System.Drawing.Point(128, 104);
            this.labelDateTime.Name = "labelDateTime";
            this.labelDateTime.Size = new System.Drawing.Size(128, 16);
            this.labelDateTime.TabIndex = 5;
            // 
            // labelPosition
            // 
            this.labelPosition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPosition.Location = new System.Drawing.Point(128, 88);
            this.labelPosition.Name = "labelPosition";
            this.labelPosition.Size = new System.Drawing.Size(128, 16);
            this.labelPosition.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(24, 104);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 16);
            this.label4.TabIndex = 3;
            this.label4.Text = "Date and time:";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(24, 88);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(96, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Last position:";
            // 
            // labelFingerTouch
            // 
            this.labelFingerTouch.BackColor = System.Drawing.Color.Silver;
            this.labelFingerTouch.Location = new System.Drawing.Point(104, 32);
            this.labelFingerTouch.Name = "labelFingerTouch";
            this.labelFingerTouch.Size = new System.Drawing.Size(72, 24);
            this.labelFingerTouch.TabIndex = 1;
            this.labelFingerTouch.Text = "Finger touch";
            this.labelFingerTouch.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelFingerNear
            // 
            this.labelFingerNear.BackColor = System.Drawing.Color.Silver;
            this.labelFingerNear.Location = new System.Drawing.Point(24, 32);
            this.labelFingerNear.Name = "labelFingerNear";
            this.labelFingerNear.Size = new System.Drawing.Size(72, 24);
            this.labelFingerNear.TabIndex = 0;
            this.labelFingerNear.Text = "Finger near";
            this.labelFingerNear.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelFingerNear.Click += new System.EventHandler(this.labelFingerNear_Click);
            // 
            // labelTouchDuration
            // 
            this.labelTouchDuration.Location = new System.Drawing.Point(0, 0);
            this.labelTouchDuration.Name = "labelTouchDuration";
            this.labelTouchDuration.TabIndex = 0;
            // 
            // CircularTouchSkin
            // 
            this.Controls.Add(this.InterfaceKitGroupBox);
            this.Name = "CircularTouchSkin";
            this.Size = new System.Drawing.Size(272, 408);
            this.InterfaceKitGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Skin Creator

        [Browsable(false)]
		public PhidgetComponent PhidgetComponent
		{
			get { return ik; }
			// The as cast turns any component that is not an InterfaceKit into null, which simply
			// detaches the current kit.
			set { this.InterfaceKit = value as InterfaceKit; }
		}

        [Description("The circular touch interface kit phidget component to skin.")]
        [Category("Phidgets")]
        public InterfaceKit InterfaceKit
        {
            get { return ik; }
            set
            {
                // The old kit's handlers are removed first, so a kit that has been replaced no
                // longer updates this control.
                if (null != ik)
                {
                    ik.Attach -= ik_AttachHandler;
                    ik.Detach -= ik_DetachHandler;
                    ik.InputChange -= ik_InputChangeHandler;
                    ik.SensorChange -= ik_SensorChangeHandler;
                }

                ik = value;

                if (null != ik)
                {
                    ik.Attach += ik_AttachHandler;
                    ik.Detach += ik_DetachHandler;
                    ik.InputChange += ik_InputChangeHandler;
                    ik.SensorChange += ik_SensorChangeHandler;
                    // A kit that is already attached gets its title set at once instead of waiting
                    // for an Attach event.
                    if (ik.Attached)
                    {
                        AttachInitialize();
                    }
                }
            }
        }

        //
        // ---- Handling changes on the Phidget component ----
        //

        private InterfaceKit ik;

        private EventHandler ik_AttachHandler;
        private EventHandler ik_DetachHandler;

        private BitStateChangeEventHandler ik_InputChangeHandler;
        private BitStateChangeEventHandler ik_OutputChangeHandler;

        private IndexSensorChangeEventHandler ik_SensorChangeHandler;

        #region InterfaceKitAttach & IntefaceKitDetach
        private delegate void AttachInitializeDelegate();
        /// <summary>
        /// The previous sensor 0 value after mirroring. It starts at 0 and is compared with each
        /// new reading to infer the direction of rotation.
        /// </summary>
        private int lastValue;

        private void ik_Attach(object sender, System.EventArgs e)
        {
            // Invoke blocks the device event thread until the UI thread has run AttachInitialize.
            this.Invoke(new AttachInitializeDelegate(AttachInitialize));
        }
        private void AttachInitialize()
        {
            this.InterfaceKitGroupBox.Text = "Circular Touch - Serial# " + ik.PhidgetDevice.SerialNumber.ToString();
        }

        private delegate void DetachInitializeDelegate();
        private void DetachInitialize()
        {
            InterfaceKitGroupBox.Text = "Circular Touch - Not Attached";
        }
        private void ik_Detach(object sender, System.EventArgs e)
        {
            this.Invoke(new DetachInitializeDelegate(DetachInitialize));
        }
        #endregion


        private delegate void InputChangeExecuteDelegate(BitStateChangeEventArgs e);
        private void InputChangeExecute(BitStateChangeEventArgs e)
        {
            // Input 1 drives the near indicator and input 0 drives the touch indicator. Both write
            // penPosition, so the most recent event decides the marker colour.
            if (e.Index == 1)
            {
                if (e.State)
                {
                    labelFingerNear.BackColor = Color.Orange;
                    penPosition.Color = Color.FromArgb(200, Color.Orange);

                }
                else
                {
                    labelFingerNear.BackColor = Color.Silver;
                    penPosition.Color = Color.FromArgb(200, Color.Silver);

                }
            }
            else if (e.Index == 0)
            {
                if (e.State)
                {
                    labelFingerTouch.BackColor = Color.Red;
                    penPosition.Color = Color.FromArgb(200, Color.Red);

                    lastTouch = DateTime.Now;
                }
                else
                {
                    labelFingerTouch.BackColor = Color.Silver;
                    penPosition.Color = Color.FromArgb(200, Color.Silver);

                    // Example: a touch held for 2.345 s gives TotalSeconds truncated to 2 and
                    // Milliseconds 345, which shows as "2 s, 345 ms".
                    TimeSpan diff = DateTime.Now - lastTouch;
                    labelTouchDur.Text = (long)diff.TotalSeconds + " s, " + diff.Milliseconds + " ms";
                }
            }
            // The repaint makes the marker pick up the new pen colour.
            this.label1.Invalidate();
        }

        private void ik_InputChange(object sender, BitStateChangeEventArgs e)
        {
            InputChangeExecuteDelegate del = new InputChangeExecuteDelegate(InputChangeExecute);
            this.Invoke(del, new object[] { e });
        }




        private delegate void OutputChangeExecuteDelegate(BitStateChangeEventArgs e);
        private void OutputChangeExecute(BitStateChangeEventArgs e)
        {
        }

        private void ik_OutputChange(object sender, BitStateChangeEventArgs e)
        {
            OutputChangeExecuteDelegate del = new OutputChangeExecuteDelegate(OutputChangeExecute);
            this.Invoke(del, new object[] { e });
        }

        private delegate void SensorChangeExecuteDelegate(IndexSensorChangeEventArgs e);
        private void SensorChangeExecute(IndexSensorChangeEventArgs e)
        {
            int value = e.Value;

            if (checkBoxMirror.Checked)
            {
                // Mirroring reflects the reading within 0..1000, so 250 becomes 750.
                value = 1000 - e.Value;
            }


            if (e.Index == 0)
            {
                labelPosition.Text = value.ToString();
                labelDateTime.Text = DateTime.Now.ToString();

                // Maps 0..1000 onto a full turn. For example, 250 becomes 90 degrees, about 1.5708
                // rad.
                currentPosition = value * 360f / 1000f * 3.14159f / 180f;
                label1.Refresh();
                label1.Invalidate();
                // A rise of up to 800 counts as rightward. A drop of more than 800 is treated as
                // wrapping past 1000 to 0, which also counts as rightward. Example: 950 to 50 is a
                // drop of 900, so the right arrow lights. From 100, a reading of 900 is a rise of
                // 800 and lights the right arrow, but 950 is a rise of 850 and lights the left
                // arrow. An unchanged value falls through to the left arrow.
                if ((value > lastValue && value - lastValue <= 800) ||
                    (value < lastValue && lastValue - value > 800))
                {
                    labelLeft.BackColor = Color.Gainsboro;
                    labelRight.BackColor = Color.LimeGreen;
                }
                else
                {
                    labelRight.BackColor = Color.Gainsboro;
                    labelLeft.BackColor = Color.LimeGreen;
                }

                lastValue = value;
            }
        }

        private void ik_SensorChange(object sender, IndexSensorChangeEventArgs e)
        {
            SensorChangeExecuteDelegate del = new SensorChangeExecuteDelegate(SensorChangeExecute);
            this.Invoke(del, new object[] { e });
        }

        #region Color
        /// <summary>
        /// Gives a weighted average with a/d of c1 and (d-a)/d of c2, so a=1 and d=4 yields 25% c1.
        /// Alpha is dropped, so the result is opaque, and d must not be zero.
        /// </summary>
        private static Color BlendColors(Color c1, Color c2, int a, int d)
        {
            int r = d - a;
            return Color.FromArgb((a * c1.R + r * c2.R) / d,
                                  (a * c1.G + r * c2.G) / d,
                                  (a * c1.B + r * c2.B) / d);
        }
		#endregion

		private void changeSensorColorTimer_Tick(object sender, System.EventArgs e)
		{
		}

        private void sensorsPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

        private void labelFingerNear_Click(object sender, EventArgs e)
        {

        }

        private void label1_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;


            float diameter;

            // The smaller side becomes the diameter so the ring fits the label. A 240x240 label
            // gives a ring box from 30 to 210, so the radius is 90.
            if (label1.Width > label1.Height)
            {
                diameter = label1.Height;
            }
            else
            {
                diameter = label1.Width;
            }

            g.DrawEllipse(penCircle, 30, 30, diameter - 60, diameter - 60);


            float radius = (diameter - 60) / 2;
            // With sin for x and cos for y, position 0 gives px=0 and py=radius before the
            // correction is applied.
            float px = radius * (float)Math.Sin(currentPosition);
            float py = radius * (float)Math.Cos(currentPosition);

            // The angle correction is entered in degrees, 0 to 360, and converted to radians here.
            float alpha = (float)numericUpDown.Value * 3.14159f / 180f;

            // nx and ny rotate the pair (py, px) by alpha. nx ends up as the horizontal offset and
            // ny as the vertical offset.
            float nx = py * (float)Math.Cos(alpha) + px * (float)Math.Sin(alpha);

            float ny = -1 * py * (float)Math.Sin(alpha) + px * (float)Math.Cos(alpha);

            // Adding radius + 30 moves the offset from the centre into label coordinates. The
            // circle's bounding box starts at 30,30, which is why 30 is added.
            px = ny + radius + 30;
            // After this step px holds the vertical coordinate and py the horizontal one.
            py = nx + radius + 30;

            // Draws a 10-pixel circle centred on (py, px). Example: with radius 90 and no
            // correction, position 0 puts the centre at (210,120), on the ring's right edge.
            // Position 250 puts it at (120,210), at the bottom, so rising values move the marker
            // clockwise.
            g.DrawEllipse(penPosition, py - 5, px - 5, 10, 10);
        }

        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {

        }

        private void InterfaceKitGroupBox_Enter(object sender, EventArgs e)
        {

        }
    }
}
