/*
 * Shows a TextLCD in a group box that stays disabled until the LCD is attached. Setting the
 * TextLCD property moves the attach, detach and text-change handlers from the old LCD to the new
 * one. Those events arrive off the UI thread and are marshalled with Invoke, which waits until the
 * UI thread has updated the controls. Edits made through the Set button and the two check boxes
 * are written back to the LCD.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// A UserControl which implements the IPhidgetComponentSkin interface to show and set a text LCD.
	/// </summary>
	public class TextLCDSkin : System.Windows.Forms.UserControl, IPhidgetComponentSkin
	{
		private System.Windows.Forms.GroupBox textLCDGroupBox;
		private System.Windows.Forms.TextBox textBoxDisplay;
		private System.Windows.Forms.Button buttonSetDisplay;
		private System.Windows.Forms.CheckBox checkBoxBacklight;
		private System.Windows.Forms.CheckBox checkBoxCursorBlink;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private TextLCD lcd;
		/// <summary>
		/// Each handler is created once, so the same delegates are added to and removed from any
		/// LCD bound later.
		/// </summary>
		private EventHandler lcd_AttachHandler;
		private EventHandler lcd_DetachHandler;
		private TextLCDEventHandler lcd_TextChangeHandler;

		public TextLCDSkin()
		{
			InitializeComponent();
			lcd_AttachHandler = new EventHandler(lcd_Attach);
			lcd_DetachHandler = new EventHandler(lcd_Detach);
			lcd_TextChangeHandler = new TextLCDEventHandler(lcd_TextChange);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// The skin disposes the LCD bound to it, so that LCD must not be used after the
				// skin is disposed.
				if (lcd != null)
					lcd.Dispose();
				if (components != null)
				{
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
		private void InitializeComponent()
		{
			this.textLCDGroupBox = new System.Windows.Forms.GroupBox();
			this.textBoxDisplay = new System.Windows.Forms.TextBox();
			this.buttonSetDisplay = new System.Windows.Forms.Button();
			this.checkBoxBacklight = new System.Windows.Forms.CheckBox();
			this.checkBoxCursorBlink = new System.Windows.Forms.CheckBox();
			this.textLCDGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// textLCDGroupBox
			// 
			this.textLCDGroupBox.Controls.Add(this.textBoxDisplay);
			this.textLCDGroupBox.Controls.Add(this.buttonSetDisplay);
			this.textLCDGroupBox.Controls.Add(this.checkBoxBacklight);
			this.textLCDGroupBox.Controls.Add(this.checkBoxCursorBlink);
			this.textLCDGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textLCDGroupBox.Enabled = false;
			this.textLCDGroupBox.Location = new System.Drawing.Point(0, 0);
			this.textLCDGroupBox.Name = "textLCDGroupBox";
			this.textLCDGroupBox.Size = new System.Drawing.Size(320, 96);
			this.textLCDGroupBox.TabIndex = 0;
			this.textLCDGroupBox.TabStop = false;
			this.textLCDGroupBox.Text = "Text LCD - Not Attached";
			// 
			// textBoxDisplay
			// 
			this.textBoxDisplay.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.textBoxDisplay.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBoxDisplay.Location = new System.Drawing.Point(16, 24);
			this.textBoxDisplay.Name = "textBoxDisplay";
			this.textBoxDisplay.Size = new System.Drawing.Size(208, 22);
			this.textBoxDisplay.TabIndex = 0;
			// 
			// buttonSetDisplay
			// 
			this.buttonSetDisplay.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonSetDisplay.Location = new System.Drawing.Point(232, 24);
			this.buttonSetDisplay.Name = "buttonSetDisplay";
			this.buttonSetDisplay.Size = new System.Drawing.Size(72, 22);
			this.buttonSetDisplay.TabIndex = 1;
			this.buttonSetDisplay.Text = "Set";
			this.buttonSetDisplay.Click += new System.EventHandler(this.buttonSetDisplay_Click);
			// 
			// checkBoxBacklight
			// 
			this.checkBoxBacklight.Location = new System.Drawing.Point(16, 60);
			this.checkBoxBacklight.Name = "checkBoxBacklight";
			this.checkBoxBacklight.Size = new System.Drawing.Size(96, 16);
			this.checkBoxBacklight.TabIndex = 2;
			this.checkBoxBacklight.Text = "Backlight";
			this.checkBoxBacklight.Click += new System.EventHandler(this.checkBoxBacklight_Click);
			// 
			// checkBoxCursorBlink
			// 
			this.checkBoxCursorBlink.Location = new System.Drawing.Point(128, 60);
			this.checkBoxCursorBlink.Name = "checkBoxCursorBlink";
			this.checkBoxCursorBlink.Size = new System.Drawing.Size(96, 16);
			this.checkBoxCursorBlink.TabIndex = 3;
			this.checkBoxCursorBlink.Text = "Cursor blink";
			this.checkBoxCursorBlink.Click += new System.EventHandler(this.checkBoxCursorBlink_Click);
			// 
			// TextLCDSkin
			// 
			this.Controls.Add(this.textLCDGroupBox);
			this.Name = "TextLCDSkin";
			this.Size = new System.Drawing.Size(320, 96);
			this.textLCDGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Hidden from the designer, which edits the typed TextLCD property instead.
		/// </summary>
		[Browsable(false)]
		public PhidgetComponent PhidgetComponent
		{
			get { return lcd; }
			// A component that is not a TextLCD becomes null, which only unhooks the old one.
			set { this.TextLCD = value as TextLCD; }
		}

		[Description("The text LCD phidget component to skin."),
		Category("Phidgets")]
		public TextLCD TextLCD
		{
			get { return lcd; }
			set
			{
				// The handlers come off the old LCD first, so it no longer updates this skin.
				if (null != lcd)
				{
					lcd.Attach -= lcd_AttachHandler;
					lcd.Detach -= lcd_DetachHandler;
					lcd.TextChange -= lcd_TextChangeHandler;
				}

				lcd = value;

				if (null != lcd)
				{
					lcd.Attach += lcd_AttachHandler;
					lcd.Detach += lcd_DetachHandler;
					lcd.TextChange += lcd_TextChangeHandler;
					// An LCD that is already attached raises no new Attach event.
					if (lcd.Attached)
						AttachExecute();
				}
			}
		}

		private delegate void AttachExecuteDelegate();
		private void AttachExecute()
		{
			// Reads the device's serial number and the current display, backlight and cursor
			// state, so it needs an attached LCD whose device is set.
			textLCDGroupBox.Text = "Text LCD - Serial# " + lcd.PhidgetDevice.SerialNumber.ToString();
			textBoxDisplay.Text = lcd.Display;
			checkBoxBacklight.Checked = lcd.Backlight;
			checkBoxCursorBlink.Checked = lcd.CursorBlink;
			textLCDGroupBox.Enabled = true;
		}

		private void lcd_Attach(object sender, EventArgs e)
		{
			// Device events arrive off the UI thread.
			this.Invoke(new AttachExecuteDelegate(AttachExecute));
		}

		private delegate void DetachExecuteDelegate();
		private void DetachExecute()
		{
			textLCDGroupBox.Text = "Text LCD - Not Attached";
			textLCDGroupBox.Enabled = false;
		}

		private void lcd_Detach(object sender, EventArgs e)
		{
			this.Invoke(new DetachExecuteDelegate(DetachExecute));
		}

		private delegate void TextChangeExecuteDelegate(TextLCDEventArgs e);
		private void TextChangeExecute(TextLCDEventArgs e)
		{
			textBoxDisplay.Text = e.Text;
		}

		private void lcd_TextChange(object sender, TextLCDEventArgs e)
		{
			// Invoke passes the event arguments through to TextChangeExecute, which copies the
			// text into the box and replaces any edit the user has not yet sent.
			this.Invoke(new TextChangeExecuteDelegate(TextChangeExecute), new object[] { e });
		}

		private void buttonSetDisplay_Click(object sender, EventArgs e)
		{
			lcd.Display = textBoxDisplay.Text;
		}

		// Click, unlike CheckedChanged, is raised only by the user, so showing the LCD's state on
		// attach writes nothing back.
		private void checkBoxBacklight_Click(object sender, EventArgs e)
		{
			lcd.Backlight = checkBoxBacklight.Checked;
		}

		private void checkBoxCursorBlink_Click(object sender, EventArgs e)
		{
			lcd.CursorBlink = checkBoxCursorBlink.Checked;
		}
	}
}
