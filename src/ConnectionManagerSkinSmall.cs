/*
 * A small WinForms control that shows and toggles the connection state of a shared dictionary
 * taken from the SharedDictionaryConnection instance. The constructor subscribes to the
 * dictionary's Opened and Closed events, and their handlers marshal onto the UI thread with Invoke
 * to recolor the label and relabel the button. Connecting opens a SelectServer dialog, which calls
 * back into Connect with an address and a reconnect flag; disconnecting closes the dictionary. A
 * one-minute timer re-sends the stored address while auto-reconnect is on, the user has not
 * disconnected by hand, and the dictionary reports Closed.
 */
using MeldaRel.Networking;
using System;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace MeldaRel.SharedPhidgets
{
	public class ConnectionManagerSkinSmall : System.Windows.Forms.UserControl, SelectServerCallback
	{
		private System.Windows.Forms.Button buttonToggleConnection;
		private System.Windows.Forms.Label labelStatus;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timerReconnect;
		private MeldaRel.Networking.SharedDictionary sharedDictionary;
		/// <summary>
		/// Initialized before the constructor body runs, so the constructor can already take the
		/// dictionary from it.
		/// </summary>
		private SharedDictionaryConnection sharedDictionaryConnection = SharedDictionaryConnection.getInstance();

		private bool autoReconnect;
		private string serverAddress;
		/// <summary>
		/// Set by a Disconnect click and cleared after the connect dialog, so the timer leaves a
		/// user-ended session closed.
		/// </summary>
		private bool manualDisconnect;

		public ConnectionManagerSkinSmall()
		{
			InitializeComponent ();
			labelStatus.BackColor = Constants.COLOR_RED;
			this.sharedDictionary = sharedDictionaryConnection.getSharedDictionary();
			this.sharedDictionary.Opened += new System.EventHandler(this.sharedDictionary_Opened);
			this.sharedDictionary.Closed += new System.EventHandler(this.sharedDictionary_Closed);
		}

		public MeldaRel.Networking.SharedDictionary getSharedDictionary ()
		{
			return this.sharedDictionary;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Removing a fresh delegate works because removal matches target and method;
				// without it the dictionary's events would keep this disposed control referenced.
				this.sharedDictionary.Opened -= new System.EventHandler(this.sharedDictionary_Opened);
				this.sharedDictionary.Closed -= new System.EventHandler(this.sharedDictionary_Closed);
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			this.labelStatus = new System.Windows.Forms.Label();
			this.buttonToggleConnection = new System.Windows.Forms.Button();
			this.timerReconnect = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// labelStatus
			// 
			this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.labelStatus.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(224)), ((System.Byte)(192)));
			this.labelStatus.Location = new System.Drawing.Point(0, 0);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(40, 32);
			this.labelStatus.TabIndex = 2;
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// buttonToggleConnection
			// 
			this.buttonToggleConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonToggleConnection.Location = new System.Drawing.Point(48, 0);
			this.buttonToggleConnection.Name = "buttonToggleConnection";
			this.buttonToggleConnection.Size = new System.Drawing.Size(104, 32);
			this.buttonToggleConnection.TabIndex = 1;
			this.buttonToggleConnection.Text = "Connect";
			this.buttonToggleConnection.Click += new System.EventHandler(this.buttonToggleConnection_Click);
			// 
			// timerReconnect
			// 
			this.timerReconnect.Enabled = true;
			this.timerReconnect.Interval = 60000;
			this.timerReconnect.Tick += new System.EventHandler(this.timerReconnect_Tick);
			// 
			// ConnectionManagerSkinSmall
			// 
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.buttonToggleConnection);
			this.Name = "ConnectionManagerSkinSmall";
			this.Size = new System.Drawing.Size(152, 32);
			this.ResumeLayout(false);

		}
		#endregion

		public void closeConnection () {
			// The button stays disabled until the Closed event re-enables it in ClosedDictionary.
			buttonToggleConnection.Enabled = false;
			this.sharedDictionaryConnection.closeSharedDictionary();
		} 

		public void showConnectDialog () {
			SelectServer ss = new SelectServer(this); 
			ss.ShowDialog();			
		}

		#region Update UI
		delegate void OpenedDictionaryDelegate ();			
		private void OpenedDictionary () {
			labelStatus.BackColor = Constants.COLOR_GREEN;
			buttonToggleConnection.Text = "Disconnect";
			buttonToggleConnection.Enabled = true;
		}

		private void sharedDictionary_Opened(object sender, System.EventArgs e) {			
			// Invoke runs the update on the control's thread and blocks the raising thread until
			// it finishes.
			this.Invoke(new OpenedDictionaryDelegate (this.OpenedDictionary));							
		}

		delegate void ClosedDictionaryDelegate ();
		private void ClosedDictionary () {
			labelStatus.BackColor = Constants.COLOR_RED;
			buttonToggleConnection.Text = "Connect";
			buttonToggleConnection.Enabled = true;
		}

		private void sharedDictionary_Closed(object sender, System.EventArgs e) {			
			this.Invoke(new ClosedDictionaryDelegate (this.ClosedDictionary));							
		}
		#endregion

		private void buttonToggleConnection_Click(object sender, System.EventArgs e) {
			// The button text doubles as the connection state, so these strings must match those
			// set in OpenedDictionary and ClosedDictionary.
			if(buttonToggleConnection.Text=="Connect") {
				SelectServer ss = new SelectServer (this);
				ss.ShowDialog();
				// Cleared once the dialog closes, even if it was dismissed without connecting.
				manualDisconnect = false;
			} else {
				manualDisconnect = true;
				buttonToggleConnection.Enabled = false;
				this.sharedDictionaryConnection.closeSharedDictionary();
			}
		}

		private void timerReconnect_Tick(object sender, System.EventArgs e) {
			if(autoReconnect && !manualDisconnect) {
				if(this.buttonToggleConnection.Text=="Connect") {
					// Reconnects only when the dictionary itself reports Closed, not merely when
					// the button reads Connect.
					if(this.sharedDictionary.Status==ConnectionStatus.Closed) {
						this.buttonToggleConnection.Enabled=false;
						this.sharedDictionaryConnection.setSharedDictionaryAddress(this.serverAddress);
					}
				}
			}
		}

		#region SelectServerCallback Members

		public void Connect(string ip, bool reconnect) {
			// Disabled until the Opened or Closed handler re-enables it.
			this.buttonToggleConnection.Enabled=false;
			this.autoReconnect = reconnect;
			serverAddress = ip;
			this.sharedDictionaryConnection.setSharedDictionaryAddress(serverAddress);
		}
		#endregion
	}
}
