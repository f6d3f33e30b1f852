/*
 * Drives the connection end to end against a live SharedDictionaryServer. It covers setting an
 * address, closing and reopening, a refused connect, switching to another server, and the small
 * connection skin's button, server dialog and reconnect timer. The SharedDictionary connects and
 * reads on a background thread and raises Opened and Closed from other threads. So after each
 * change the tests wait for a status, an entry or a control's text instead of asserting at once.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MeldaRel.Networking;
using Xunit;

namespace MeldaRel.SharedPhidgets.Tests
{
	public class ConnectionTests : ServerTest
	{
		[Fact]
		public void SettingTheAddressConnectsAndTheConnectionClosesAndReopens()
		{
			server.Set(KIT + "attached", true);
			Connect();
			Assert.Equal(server.Url, connectionManager.SharedDictionaryURL);
			// The entry set before connecting arrives in the server's first dump, which Run copies
			// into the entries before the status turns Connected.
			Assert.Equal(true, dictionary[KIT + "attached"]);

			connectionManager.closeConnection();
			WaitFor(() => dictionary.Status == ConnectionStatus.Closed, "the close");
			connectionManager.openConnection();
			WaitFor(() => dictionary.Status == ConnectionStatus.Connected, "the reopen");
		}

		[Fact]
		public void AnAddressWhereNobodyListensLeavesItClosed()
		{
			// Port 0 takes a free loopback port, and stopping the server at once leaves that port
			// with nothing listening, so the connect in Run fails and the status falls back to
			// Closed.
			SharedDictionaryServer gone = new SharedDictionaryServer(0);
			gone.Stop();
			connectionManager.SharedDictionaryURL = gone.Url;
			WaitFor(() => dictionary.Status == ConnectionStatus.Closed, "the refused connect");
			// The status is checked again after a pause, so any later attempt on the same address
			// would show as a status other than Closed.
			Pump(200);
			Assert.Equal(ConnectionStatus.Closed, dictionary.Status);
		}

		[Fact]
		public void ANewAddressWhileConnectedReconnectsToTheNewServer()
		{
			Connect();
			SharedDictionaryServer other = new SharedDictionaryServer(0);
			try
			{
				other.Set(LCD + "display", "other");
				connectionManager.SharedDictionaryURL = other.Url;
				// This waits on the other server's value rather than on the status, because the
				// status can still read Connected from the old connection before the switch.
				WaitFor(() => "other".Equals(dictionary[LCD + "display"]), "the new server's entries");
				Assert.Equal(ConnectionStatus.Connected, dictionary.Status);
				Assert.Equal(other.Url, dictionary.Url);
			}
			finally
			{
				connectionManager.closeConnection();
				WaitFor(() => dictionary.Status == ConnectionStatus.Closed, "the close");
				other.Stop();
			}
		}

		/// <summary>
		/// Answers the SelectServer dialog that the skin opens, from inside its modal loop.
		/// </summary>
		private void AnswerDialog(string address, bool reconnect)
		{
			// A Windows Forms timer ticks on the UI thread, which keeps dispatching messages
			// inside the dialog's modal loop, so it can find the dialog after PerformClick has
			// opened it and blocked.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					if (open is SelectServer)
					{
						// The timer is stopped before clicking OK, so a later tick cannot fill in
						// a dialog opened by a later click.
						timer.Stop();
						open.Controls["textBoxServer"].Text = address;
						((CheckBox)open.Controls["checkBoxReconnect"]).Checked = reconnect;
						((Button)open.Controls["buttonOK"]).PerformClick();
						return;
					}
				}
			};
			timer.Start();
		}

		[Fact]
		public void TheSkinConnectsThroughTheDialogAndDisconnects()
		{
			ConnectionManagerSkinSmall skin = Show(new ConnectionManagerSkinSmall());
			Button button = Field<Button>(skin, "buttonToggleConnection");
			Label status = Field<Label>(skin, "labelStatus");

			// The answer is armed before the click because the click does not return until the
			// dialog is closed.
			AnswerDialog(server.Url, false);
			button.PerformClick();
			WaitFor(() => button.Text == "Disconnect", "the skin to show the connection");
			Assert.Equal(ConnectionStatus.Connected, dictionary.Status);
			Assert.Equal(Constants.COLOR_GREEN, status.BackColor);

			button.PerformClick();
			WaitFor(() => button.Text == "Connect", "the skin to show the close");
			Assert.Equal(ConnectionStatus.Closed, dictionary.Status);
			Assert.Equal(Constants.COLOR_RED, status.BackColor);

			// An empty address gives the button back, so that the right one can be given next.
			AnswerDialog("", false);
			button.PerformClick();
			WaitFor(() => button.Enabled, "the button to be enabled again");
			Assert.Equal("Connect", button.Text);
			AnswerDialog(server.Url, false);
			button.PerformClick();
			WaitFor(() => button.Text == "Disconnect", "the connection after the empty address");

			// A disposed skin is no longer called by the connection, which outlives it.
			skin.Dispose();
			// This reads the dictionary's private event delegates and checks that no handler left
			// on Opened or Closed targets the disposed skin.
			foreach (string name in new[] { "Opened", "Closed" })
				Assert.DoesNotContain(skin, Field<EventHandler>(dictionary, name).GetInvocationList().Select(handler => handler.Target));
		}

		[Fact]
		public void TheSkinReconnectsAutomaticallyWhenTheServerComesBack()
		{
			ConnectionManagerSkinSmall skin = Show(new ConnectionManagerSkinSmall());
			Button button = Field<Button>(skin, "buttonToggleConnection");
			AnswerDialog(server.Url, true);
			button.PerformClick();
			WaitFor(() => button.Text == "Disconnect", "the connection");

			// After the server restarts, the test waits for the skin to show Connect, then calls
			// the reconnect timer's handler directly instead of waiting for its interval.
			RestartServer();
			WaitFor(() => button.Text == "Connect", "the skin to show the lost server");
			Call(skin, typeof(ConnectionManagerSkinSmall), "timerReconnect_Tick", skin, EventArgs.Empty);
			WaitFor(() => button.Text == "Disconnect", "the reconnect");
			Assert.Equal(ConnectionStatus.Connected, dictionary.Status);
		}
	}
}
