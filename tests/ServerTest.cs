using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MeldaRel.Networking;
using Xunit;

// The tests share one process-wide dictionary, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MeldaRel.SharedPhidgets.Tests
{
	/// <summary>
	/// Each test gets its own server on a free loopback port, the components it makes in
	/// `container`, and a shown form for its skins; all are closed after it.
	/// </summary>
	public abstract class ServerTest : IDisposable
	{
		protected const string KIT = "/sharedphidgets/phidgetinterfacekit/12345/";
		protected const string READER = "/sharedphidgets/phidgetrfid/23456/";
		protected const string LCD = "/sharedphidgets/phidgettextlcd/34567/";

		protected SharedDictionaryServer server = new SharedDictionaryServer(0);
		protected readonly ConnectionManager connectionManager = new ConnectionManager();
		protected readonly SharedDictionary dictionary = SharedDictionaryConnection.getInstance().getSharedDictionary();
		protected readonly Container container = new Container();
		private readonly Dictionary<string, object> written = new Dictionary<string, object>();
		private Form form;

		protected ServerTest()
		{
			server.ClientWrote += Record;
		}

		public void Dispose()
		{
			connectionManager.closeConnection();
			WaitFor(() => dictionary.Status == ConnectionStatus.Closed, "the connection to close");
			Pump(100);
			if (form != null)
				form.Dispose();
			container.Dispose();
			server.Stop();
		}

		protected void Connect()
		{
			connectionManager.SharedDictionaryURL = server.Url;
			WaitFor(() => dictionary.Status == ConnectionStatus.Connected, "the connection");
		}

		/// <summary>
		/// Stops the server and starts a new one on the same port, as a server that comes back.
		/// </summary>
		protected void RestartServer()
		{
			int port = server.Port;
			server.Stop();
			WaitFor(() => dictionary.Status == ConnectionStatus.Closed, "the connection to close");
			server = new SharedDictionaryServer(port);
			server.ClientWrote += Record;
		}

		private void Record(string path, object value, string sender)
		{
			lock (written)
				written[path] = value;
		}

		/// <summary>
		/// The value that a client last wrote to that path, or null.
		/// </summary>
		protected object Written(string path)
		{
			lock (written)
				return written.ContainsKey(path) ? written[path] : null;
		}

		protected void PublishKit(bool attached)
		{
			server.Set(KIT + "inputcount", 8);
			server.Set(KIT + "outputcount", 8);
			server.Set(KIT + "sensorcount", 8);
			for (int i = 0; i < 8; i++)
			{
				server.Set(KIT + "input/" + i, false);
				server.Set(KIT + "output/" + i, false);
				server.Set(KIT + "sensor/" + i, 500);
			}
			server.Set(KIT + "attached", attached);
		}

		protected void PublishReader(bool attached)
		{
			server.Set(READER + "outputcount", 4);
			for (int i = 0; i < 4; i++)
				server.Set(READER + "output/" + i, i == 3);
			server.Set(READER + "attached", attached);
		}

		protected void PublishLCD(bool attached)
		{
			server.Set(LCD + "rowcount", 2);
			server.Set(LCD + "columncount", 20);
			server.Set(LCD + "display", "Hello");
			server.Set(LCD + "backlight", false);
			server.Set(LCD + "cursorblink", true);
			server.Set(LCD + "attached", attached);
		}

		/// <summary>
		/// Shows the control in a form on this thread, as a program would.
		/// </summary>
		protected T Show<T>(T control) where T : Control
		{
			if (form == null)
			{
				form = new Form();
				form.Size = new System.Drawing.Size(1000, 700);
				form.Show();
			}
			form.Controls.Add(control);
			Pump(10);
			return control;
		}

		/// <summary>
		/// Pumps this thread's messages, which the skins Invoke onto, until the condition holds.
		/// </summary>
		protected static void WaitFor(Func<bool> condition, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!condition() && DateTime.Now < end)
				Pump(10);
			Assert.True(condition(), "timed out waiting for " + what);
		}

		protected static void Pump(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			do
			{
				Application.DoEvents();
				Thread.Sleep(5);
			} while (DateTime.Now < end);
		}

		/// <summary>
		/// A private field of the object, such as a skin's control.
		/// </summary>
		protected static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		/// <summary>
		/// Calls a method that is not public, such as a control's OnClick or a timer's handler.
		/// </summary>
		protected static void Call(object target, Type type, string name, params object[] args)
		{
			type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}
	}
}
