// Stand-in for the shared dictionary library: the client side of a dictionary that a server
// shares with every connected client over TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace MeldaRel.Networking
{
	public enum ConnectionStatus
	{
		Closed,
		Connecting,
		Connected,
		Closing
	}

	public class SharedDictionary
	{
		public class Entry
		{
			public string Path;
			public object Value;
		}

		private readonly object sync = new object();
		private Dictionary<string, object> entries = new Dictionary<string, object>();
		private List<Subscription> subscriptions = new List<Subscription>();
		private string id = Guid.NewGuid().ToString();
		private ConnectionStatus status = ConnectionStatus.Closed;
		private TcpClient client;
		private BinaryWriter writer;

		public string Url;
		public event EventHandler Opened;
		public event EventHandler Closed;

		public string Id { get { return id; } }

		public ConnectionStatus Status
		{
			get { lock (sync) { return status; } }
		}

		public void Open()
		{
			lock (sync)
			{
				if (status != ConnectionStatus.Closed)
					return;
				status = ConnectionStatus.Connecting;
				client = new TcpClient();
			}
			Thread thread = new Thread(Run);
			thread.IsBackground = true;
			thread.Start(client);
		}

		public void Close()
		{
			lock (sync)
			{
				// Closed once more, so that a caller waiting for Closed hears it.
				if (status == ConnectionStatus.Closed)
					ThreadPool.QueueUserWorkItem(delegate { Raise(Closed); });
				if (status != ConnectionStatus.Connecting && status != ConnectionStatus.Connected)
					return;
				status = ConnectionStatus.Closing;
				client.Close();
			}
		}

		/// <summary>
		/// A path ending in '*' gives an Entry[] of every entry below it; any other path gives
		/// that entry's value, or null.
		/// </summary>
		public object this[string path]
		{
			get
			{
				lock (sync)
				{
					if (!path.EndsWith("*"))
					{
						object value;
						entries.TryGetValue(path, out value);
						return value;
					}
					string prefix = path.Substring(0, path.Length - 1);
					List<Entry> found = new List<Entry>();
					foreach (KeyValuePair<string, object> pair in entries)
					{
						if (pair.Key.StartsWith(prefix))
							found.Add(new Entry { Path = pair.Key, Value = pair.Value });
					}
					return found.ToArray();
				}
			}
			set
			{
				lock (sync)
				{
					entries[path] = value;
					if (status != ConnectionStatus.Connected)
						return;
					try
					{
						writer.Write(Wire.SET);
						writer.Write(id);
						writer.Write(path);
						Wire.WriteValue(writer, value);
						writer.Flush();
					}
					catch (Exception)
					{
						// The reading thread sees the broken connection and closes.
					}
				}
			}
		}

		internal void AddSubscription(Subscription subscription)
		{
			lock (sync)
			{
				subscriptions.Add(subscription);
			}
		}

		private void Run(object state)
		{
			TcpClient connection = (TcpClient)state;
			try
			{
				Uri uri = new Uri(Url);
				connection.Connect(uri.Host, uri.Port);
				BinaryReader reader = new BinaryReader(connection.GetStream());
				Dictionary<string, object> received = new Dictionary<string, object>();
				while (reader.ReadByte() != Wire.DUMPED)
				{
					reader.ReadString();
					received[reader.ReadString()] = Wire.ReadValue(reader);
				}
				lock (sync)
				{
					if (status != ConnectionStatus.Connecting)
						throw new IOException("Closed while connecting");
					entries = received;
					writer = new BinaryWriter(connection.GetStream());
					status = ConnectionStatus.Connected;
				}
				Raise(Opened);
				while (true)
					Receive(reader);
			}
			catch (Exception)
			{
				// A failed connect, a close or a server gone away all end here.
			}
			lock (sync)
			{
				connection.Close();
				subscriptions.Clear();
				status = ConnectionStatus.Closed;
			}
			Raise(Closed);
		}

		private void Receive(BinaryReader reader)
		{
			byte op = reader.ReadByte();
			string sender = reader.ReadString();
			string path = reader.ReadString();
			object value = null;
			SubscriptionNotification reason = SubscriptionNotification.Remove;
			if (op != Wire.REMOVE)
			{
				value = Wire.ReadValue(reader);
				reason = op == Wire.ADD ? SubscriptionNotification.ValueAdd : SubscriptionNotification.Change;
			}
			List<Subscription> notified;
			lock (sync)
			{
				if (op == Wire.REMOVE)
					entries.Remove(path);
				else
					entries[path] = value;
				notified = subscriptions.FindAll(s => s.Matches(path));
			}
			SubscriptionEventArgs e = new SubscriptionEventArgs(reason, path, value, sender);
			foreach (Subscription subscription in notified)
				subscription.Notify(e);
		}

		private void Raise(EventHandler handlers)
		{
			if (handlers == null)
				return;
			foreach (EventHandler handler in handlers.GetInvocationList())
			{
				try
				{
					handler(this, EventArgs.Empty);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("SharedDictionary: a handler failed: " + ex.Message);
				}
			}
		}
	}
}
