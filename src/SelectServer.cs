/*
 * Shows a small dialog prefilled with the address from Util.getDefaultServer. OK hands the typed
 * address and the reconnect check box to the callback, then closes the dialog; Cancel, or Esc,
 * closes it without calling the callback.
 */
using System;
using System.Windows.Forms;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// Receives the server address chosen in the SelectServer dialog.
	/// </summary>
	public interface SelectServerCallback
	{
		void Connect(string ip, bool reconnect);
	}

	/// <summary>
	/// Dialog that asks for the shared dictionary server's address.
	/// </summary>
	public class SelectServer : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.TextBox textBoxServer;
		private System.Windows.Forms.CheckBox checkBoxReconnect;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private SelectServerCallback callback;

		public SelectServer(SelectServerCallback callback)
		{
			InitializeComponent();
			this.callback = callback;
			// This is set after InitializeComponent, since that call is what creates the text box.
			textBoxServer.Text = Util.getDefaultServer();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelServer = new System.Windows.Forms.Label();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.checkBoxReconnect = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelServer
			// 
			this.labelServer.Location = new System.Drawing.Point(8, 12);
			this.labelServer.Name = "labelServer";
			this.labelServer.Size = new System.Drawing.Size(96, 16);
			this.labelServer.TabIndex = 0;
			this.labelServer.Text = "Server address:";
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(104, 8);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(192, 20);
			this.textBoxServer.TabIndex = 1;
			// 
			// checkBoxReconnect
			// 
			this.checkBoxReconnect.Location = new System.Drawing.Point(104, 36);
			this.checkBoxReconnect.Name = "checkBoxReconnect";
			this.checkBoxReconnect.Size = new System.Drawing.Size(192, 16);
			this.checkBoxReconnect.TabIndex = 2;
			this.checkBoxReconnect.Text = "Reconnect automatically";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(136, 64);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 24);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(221, 64);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 24);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// SelectServer
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(304, 96);
			this.Controls.Add(this.labelServer);
			this.Controls.Add(this.textBoxServer);
			this.Controls.Add(this.checkBoxReconnect);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectServer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Server";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// The text is passed as typed, with no check, and the callback runs before the dialog
			// closes.
			callback.Connect(textBoxServer.Text, checkBoxReconnect.Checked);
			this.Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
