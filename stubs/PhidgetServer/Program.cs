// Stand-in for the device server: it publishes devices as shared dictionary entries from commands
// read from a file and then from standard input, instead of from real phidgets.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using MeldaRel.Networking;

namespace MeldaRel.PhidgetServer
{
	public class Program
	{
		private static SharedDictionaryServer server;

		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: PhidgetServer <port> [file]");
				return 2;
			}
			server = new SharedDictionaryServer(int.Parse(args[0]));
			// As a real LCD shows what it is sent, a text written to display/set is shown at display.
			server.ClientWrote += delegate(string path, object value, string sender)
			{
				if (path.EndsWith("/display/set"))
					server.Set(path.Substring(0, path.Length - "/set".Length), value, sender);
			};
			Console.WriteLine("Serving the shared dictionary at " + server.Url);
			if (args.Length > 1)
				Run(File.OpenText(args[1]));
			Run(Console.In);
			// Standard input has ended; the server goes on until the process is stopped.
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		private static void Run(TextReader commands)
		{
			string line;
			while ((line = commands.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 3 && words[0] == "set")
					server.Set(words[1], ParseValue(words[2]));
				else if (words.Length == 2 && words[0] == "remove")
					server.Remove(words[1]);
				else if (words.Length > 0 && !words[0].StartsWith("#"))
					Console.Error.WriteLine("unknown command: " + line);
			}
		}

		private static object ParseValue(string text)
		{
			int number;
			float real;
			if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
				return text.Substring(1, text.Length - 2);
			if (text == "true" || text == "false")
				return text == "true";
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				return number;
			if (text.Contains(".") && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
				return real;
			return text;
		}
	}
}
