using System;
using System.ComponentModel;
using MeldaRel.Networking;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// Base of the components that show one device of the shared dictionary. It subscribes to every
	/// entry below Constants.SHAREDDICTIONARY_ROOT while the dictionary is open, and hands each
	/// notification to subscription_Notified; once attached, only those of its own device.
	/// </summary>
	public abstract class PhidgetComponent : System.ComponentModel.Component
	{
		protected SharedDictionary sharedDictionary = SharedDictionaryConnection.getInstance().getSharedDictionary();
		private Subscription subscription;
		private bool attached = false;
		private PhidgetDevice phidgetDevice;

		protected PhidgetComponent()
		{
			sharedDictionary.Opened += new EventHandler(sharedDictionary_Opened);
			sharedDictionary.Closed += new EventHandler(sharedDictionary_Closed);
			if (sharedDictionary.Status == ConnectionStatus.Connected)
				sharedDictionary_Opened(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				sharedDictionary.Opened -= new EventHandler(sharedDictionary_Opened);
				sharedDictionary.Closed -= new EventHandler(sharedDictionary_Closed);
				if (subscription != null)
					subscription.Notified -= new SubscriptionEventHandler(subscription_Dispatch);
			}
			base.Dispose(disposing);
		}

		#region Public properties and events

		[Browsable(false)]
		public bool Attached
		{
			get { return attached; }
		}

		/// <summary>
		/// The device whose entries this component reads and writes.
		/// </summary>
		[Browsable(false)]
		public PhidgetDevice PhidgetDevice
		{
			get { return phidgetDevice; }
		}

		[Description("Occurs when the device is attached.")]
		public event EventHandler Attach;

		[Description("Occurs when the device is detached.")]
		public event EventHandler Detach;

		/// <summary>
		/// The type of the control that shows this component.
		/// </summary>
		public abstract Type GetSkinType();

		#endregion

		#region Attach and detach

		internal virtual void OnAttach(EventArgs e)
		{
			attached = true;
			raise(Attach, e);
		}

		internal virtual void OnDetach(EventArgs e)
		{
			attached = false;
			raise(Detach, e);
		}

		/// <summary>
		/// Each subscriber is called on its own, through Invoke where its target needs it, so one
		/// that throws does not stop the rest.
		/// </summary>
		private void raise(EventHandler handlers, EventArgs e)
		{
			if (null == handlers)
				return;
			foreach (EventHandler handler in handlers.GetInvocationList())
			{
				ISynchronizeInvoke target = handler.Target as ISynchronizeInvoke;
				try
				{
					if (target != null && target.InvokeRequired)
						target.Invoke(handler, new object[] { this, e });
					else
						handler(this, e);
				}
				catch {}
			}
		}

		#endregion

		#region Shared dictionary

		private void sharedDictionary_Opened(object sender, EventArgs e)
		{
			subscription = new Subscription();
			subscription.BeginInit();
			subscription.Dictionary = sharedDictionary;
			subscription.Pattern = Constants.SHAREDDICTIONARY_ROOT + "*";
			subscription.Notified += new SubscriptionEventHandler(subscription_Dispatch);
			subscription.EndInit();

			// A device attached before the subscription attaches this component too.
			foreach (SharedDictionary.Entry entry in (SharedDictionary.Entry[])sharedDictionary[Constants.SHAREDDICTIONARY_ROOT + "*"])
			{
				if (entry.Path.EndsWith("/attached"))
					subscription_Dispatch(subscription, new SubscriptionEventArgs(SubscriptionNotification.Change, entry.Path, entry.Value, ""));
			}
		}

		private void sharedDictionary_Closed(object sender, EventArgs e)
		{
			if (attached)
				OnDetach(EventArgs.Empty);
		}

		/// <summary>
		/// While detached, the device is taken from the path of each notification, so that the
		/// attach that follows reads and writes that device's entries. While attached, only the
		/// notifications below this device's path are handed on, so other devices leave it be.
		/// </summary>
		private void subscription_Dispatch(object sender, SubscriptionEventArgs e)
		{
			if (attached && !e.Path.StartsWith(phidgetDevice.getPath("")))
				return;
			if (!attached)
			{
				string[] elements = Util.getPathElements(e.Path);
				int serialNumber;
				if (elements.Length >= 4 && int.TryParse(elements[3], out serialNumber))
					phidgetDevice = new PhidgetDevice(elements[2], serialNumber);
			}
			subscription_Notified(sender, e);
		}

		internal abstract void subscription_Notified(object sender, SubscriptionEventArgs e);

		protected bool getSharedDictionaryBoolEntry(string name)
		{
			return Convert.ToBoolean(getSharedDictionaryEntry(name));
		}

		protected int getSharedDictionaryIntEntry(string name)
		{
			return Convert.ToInt32(getSharedDictionaryEntry(name));
		}

		protected string getSharedDictionaryStringEntry(string name)
		{
			return Convert.ToString(getSharedDictionaryEntry(name));
		}

		private object getSharedDictionaryEntry(string name)
		{
			return phidgetDevice == null ? null : phidgetDevice.getEntry(name);
		}

		/// <summary>
		/// Writes the value to this device's entry of that name.
		/// </summary>
		protected void notifySharedDictionary(string name, object value)
		{
			if (phidgetDevice != null)
				sharedDictionary[phidgetDevice.getPath(name)] = value;
		}

		protected void message(string message)
		{
			if (Constants.ECHO_MESSAGES)
				Console.WriteLine(this.GetType() + ": " + message);
		}

		#endregion
	}
}
