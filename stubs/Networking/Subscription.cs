// Stand-in for the shared dictionary library: a subscription to the entries below a path.
using System;
using System.ComponentModel;

namespace MeldaRel.Networking
{
	public enum SubscriptionNotification
	{
		ValueAdd,
		Change,
		Remove,
		// Callers test for these two; this replacement never sends them.
		NotifyExecute,
		Unsubscribed
	}

	public delegate void SubscriptionEventHandler(object sender, SubscriptionEventArgs e);

	public class SubscriptionEventArgs : EventArgs
	{
		private SubscriptionNotification reason;
		private string path;
		private object value;
		private string sender;

		public SubscriptionEventArgs(SubscriptionNotification reason, string path, object value, string sender)
		{
			this.reason = reason;
			this.path = path;
			this.value = value;
			this.sender = sender;
		}

		public SubscriptionNotification Reason { get { return reason; } }
		public string Path { get { return path; } }
		/// <summary>null on a removal.</summary>
		public object Value { get { return value; } }
		/// <summary>The Id of the dictionary that wrote the value.</summary>
		public string Sender { get { return sender; } }
	}

	/// <summary>
	/// Receives every change, after EndInit, to the entries whose path is Pattern, or starts with
	/// it when it ends in '*'.
	/// </summary>
	public class Subscription : ISupportInitialize
	{
		public SharedDictionary Dictionary;
		public string Pattern;
		public event SubscriptionEventHandler Notified;

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			Dictionary.AddSubscription(this);
		}

		internal bool Matches(string path)
		{
			if (Pattern.EndsWith("*"))
				return path.StartsWith(Pattern.Substring(0, Pattern.Length - 1));
			return path == Pattern;
		}

		internal void Notify(SubscriptionEventArgs e)
		{
			SubscriptionEventHandler handlers = Notified;
			if (handlers == null)
				return;
			foreach (SubscriptionEventHandler handler in handlers.GetInvocationList())
			{
				try
				{
					handler(this, e);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("Subscription: a handler failed: " + ex.Message);
				}
			}
		}
	}
}
