// Stand-in for the shared dictionary server: keeps the entries and shares them with every client
// connected on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MeldaRel.Networking
{
	public class SharedDictionaryServer
	{
		/// <summary>The Sender of the values that the server sets itself.</summary>
		public const string SERVER_ID = "server";

		private readonly object sync = new object();
		private readonly Dictionary<string, object> entries = new Dictionary<string, object>();
		private readonly List<BinaryWriter> clients = new List<BinaryWriter>();
		private TcpListener listener;

		/// <summary>Raised with the path, the value and the writer's Id of each value a client writes.</summary>
		public event Action<string, object, string> ClientWrote;

		/// <summary>Listens on 127.0.0.1 at the port; 0 takes a free one, which Port reports.</summary>
		public SharedDictionaryServer(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			// A server started again on the port of one just stopped can take it at once.
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			Thread thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public string Url
		{
			get { return "tcp://127.0.0.1:" + Port; }
		}

		/// <summary>Stops listening and drops every client.</summary>
		public void Stop()
		{
			listener.Stop();
			lock (sync)
			{
				foreach (BinaryWriter client in clients)
					client.BaseStream.Close();
				clients.Clear();
			}
		}

		public void Set(string path, object value)
		{
			Set(path, value, SERVER_ID);
		}

		public void Set(string path, object value, string sender)
		{
			lock (sync)
			{
				byte op = entries.ContainsKey(path) ? Wire.CHANGE : Wire.ADD;
				entries[path] = value;
				Broadcast(op, sender, path, value);
			}
		}

		public void Remove(string path)
		{
			lock (sync)
			{
				if (entries.Remove(path))
					Broadcast(Wire.REMOVE, SERVER_ID, path, null);
			}
		}

		private void Broadcast(byte op, string sender, string path, object value)
		{
			foreach (BinaryWriter client in clients.ToArray())
			{
				try
				{
					Send(client, op, sender, path, value);
					client.Flush();
				}
				catch (Exception)
				{
					clients.Remove(client);
				}
			}
		}

		private static void Send(BinaryWriter client, byte op, string sender, string path, object value)
		{
			client.Write(op);
			client.Write(sender);
			client.Write(path);
			if (op != Wire.REMOVE)
				Wire.WriteValue(client, value);
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					Thread thread = new Thread(Serve);
					thread.IsBackground = true;
					thread.Start(client);
				}
			}
			catch (Exception)
			{
				// Stop ends the listener.
			}
		}

		private void Serve(object state)
		{
			TcpClient client = (TcpClient)state;
			BinaryWriter writer = null;
			try
			{
				NetworkStream stream = client.GetStream();
				writer = new BinaryWriter(stream);
				lock (sync)
				{
					foreach (KeyValuePair<string, object> entry in entries)
						Send(writer, Wire.ADD, SERVER_ID, entry.Key, entry.Value);
					writer.Write(Wire.DUMPED);
					writer.Flush();
					clients.Add(writer);
				}
				BinaryReader reader = new BinaryReader(stream);
				while (reader.ReadByte() == Wire.SET)
				{
					string sender = reader.ReadString();
					string path = reader.ReadString();
					object value = Wire.ReadValue(reader);
					Set(path, value, sender);
					Action<string, object, string> handler = ClientWrote;
					if (handler != null)
						handler(path, value, sender);
				}
			}
			catch (Exception)
			{
				// The client went away.
			}
			lock (sync)
			{
				clients.Remove(writer);
			}
			client.Close();
		}
	}
}
