using System;
using System.Collections;
using System.ComponentModel;
using MeldaRel.Networking;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// The PhidgetManager class provides a convenient facility for handling connection and removal
	/// of phidget devices from a SharedDictionary.
	/// </summary>
	[DefaultEvent("Attach")]
	public class PhidgetManager : System.ComponentModel.Component
	{
		#region Declarations

		private bool enabled = false;
		private PhidgetDevices phidgetDevices = new PhidgetDevices();
		private SharedDictionary	sharedDictionary;
		private SharedDictionaryConnection sharedDictionaryConnection;
		private Subscription subscription;

		#endregion

		#region PhidgetManager Constructor
		
		/// <summary>
		/// Constructs a new instance of the PhidgetManager class.
		/// </summary>
		public PhidgetManager()
		{
			sharedDictionaryConnection = SharedDictionaryConnection.getInstance();
			sharedDictionary = sharedDictionaryConnection.getSharedDictionary();

			// subscribe to sharedDictionaryConnection events	
			sharedDictionary.Opened += new EventHandler(sharedDictionary_Opened);
			sharedDictionary.Closed += new EventHandler(sharedDictionary_Closed);
			if (sharedDictionary.Status == ConnectionStatus.Connected)
				sharedDictionary_Opened(this, EventArgs.Empty);
		}
		
		#endregion

		#region PhidgetManager Destructor

		/// <summary>
		/// A new delegate with the same target and method compares equal, so -= removes the
		/// handlers added in the constructor.
		/// </summary>
		~PhidgetManager()
		{
			// unsubscribe to sharedDictionaryConnection events	
			sharedDictionary.Opened -= new EventHandler(sharedDictionary_Opened);
			sharedDictionary.Closed -= new EventHandler(sharedDictionary_Closed);
		}

		/// <summary>
		/// The shared dictionary and the subscription hold the manager through its handlers, so
		/// they are removed here as well.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				sharedDictionary.Opened -= new EventHandler(sharedDictionary_Opened);
				sharedDictionary.Closed -= new EventHandler(sharedDictionary_Closed);
				if (subscription != null)
					subscription.Notified -= new SubscriptionEventHandler(subscription_Notified);
			}
			base.Dispose(disposing);
		}
	
		#endregion

		#region Public Properties

		/// <summary>
		/// Determines whether the current phidget manager is actively tracking phidget device 
		/// connection and removal.
		/// </summary>
		[System.ComponentModel.Description("Determines whether the current phidget manager is actively tracking phidget device connection and removal.")]
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				// OnAttach, OnDetach and OnError check this flag, and the dictionary and
				// subscription handlers raise Attach and Detach through them.
				enabled = value;
			}
		}
		
		/// <summary>
		/// The connected phidget devices.
		/// </summary>
		public PhidgetDevices Devices
		{
			get
			{
				return phidgetDevices;
			}
		}
		
		#endregion

		#region DeviceManager Events

		/// <summary>
		/// This event is raised when a compatible phidget device is connected to the system.
		/// </summary>
		public event PhidgetManagerEventHandler Attach;

		/// <summary>
		/// This event is raised when a compatible phidget device is 
		/// removed from the system.
		/// </summary>
		public event PhidgetManagerEventHandler Detach;

		/// <summary>
		/// This event is raised when an error is encountered.
		/// </summary>
		public event PhidgetErrorEventHandler Error;

		#endregion

		#region DeviceManager Events

		protected void OnAttach(object sender, PhidgetManagerEventArgs e)
		{
			// do nothing
			if (!this.enabled)
				return;

			// return if null
			if (null == Attach)
				return;

			// Each subscriber is called on its own, so one that throws does not stop the rest. A
			// target that implements ISynchronizeInvoke, such as a Form, is called on its own
			// thread through Invoke, which blocks until the handler returns.
			Delegate[] delegates = Attach.GetInvocationList();
			foreach (PhidgetManagerEventHandler del in delegates)
			{
				ISynchronizeInvoke obj = del.Target as ISynchronizeInvoke;
				try
				{
					if (obj != null && obj.InvokeRequired)
						obj.Invoke(del, new object[] {this, e});
					else
						del(this, e);
				}
				catch{}
			}
		}

		protected void OnDetach(object sender, PhidgetManagerEventArgs e)
		{
			// do nothing
			if (!this.enabled)
				return;

			// return if null
			if (null == Detach)
				return;

			// Same per-subscriber dispatch as in OnAttach.
			Delegate[] delegates = Detach.GetInvocationList();
			foreach (PhidgetManagerEventHandler del in delegates)
			{
				ISynchronizeInvoke obj = del.Target as ISynchronizeInvoke;
				try
				{
					if (obj != null && obj.InvokeRequired)
						obj.Invoke(del, new object[] {this, e});
					else
						del(this, e);
				}
				catch{}
			}

		}

		protected void OnError(object sender, PhidgetErrorEventArgs e)
		{
			// do nothing
			if (!enabled)
				return;

			// return if null
			if (null == Error)
				return;

			// Same per-subscriber dispatch as in OnAttach.
			Delegate[] delegates = Error.GetInvocationList();
			foreach (PhidgetErrorEventHandler del in delegates)
			{
				ISynchronizeInvoke obj = del.Target as ISynchronizeInvoke;
				try
				{
					if (obj != null && obj.InvokeRequired)
						obj.Invoke(del, new object[] {this, e});
					else
						del(this, e);
				}
				catch{}
			}
		}


		#endregion

		#region SharedDictionary Events
		
		private void sharedDictionary_Opened(Object sender, EventArgs e) 
		{
			subscription = new Subscription();
			subscription.BeginInit();

			subscription.Dictionary = sharedDictionary;
			subscription.Pattern = Constants.SHAREDDICTIONARY_ROOT + "*";
			subscription.Notified += new SubscriptionEventHandler(subscription_Notified);

			subscription.EndInit(); // note this might take a while
			initPhidgetManager();
		}

		private void sharedDictionary_Closed(Object sender, EventArgs e) 
		{
				// OnDetach calls each handler on its own, so one that throws does not end the
				// loop; any other exception skips Clear, and only a message is logged.
				try
				{
					// send detach events for all known devices
					foreach (PhidgetDevice d in Devices) 
					{
						// raise the Detach event
						if (null != Detach)
						{
							OnDetach(this, new PhidgetManagerEventArgs(d));
						}
					}
					
					// remove the phidgets
					Devices.Clear();
				}
				catch (Exception)
				{
					message("PhidgetManager Detach Error");
				}
		}

		
		// called on publish and updates
		private void subscription_Notified(object sender, SubscriptionEventArgs e) 
		{
			if(e.Reason == SubscriptionNotification.Unsubscribed)
				return;
			// there's nothing to do if the subscription was canceled.

			string[] pathComponents = Util.getPathElements(e.Path);

			// A path such as "/sharedphidgets/T/42/attached" splits into five parts: "",
			// "sharedphidgets", "T", "42", "attached". Shorter paths are ignored.
			if(pathComponents.Length < 5) return; // should never occur

			// note: 0 and 1 elements of the path components: "", "sharedphidgets"

			string type = pathComponents[2];
			string serialString = pathComponents[3];
			string key = pathComponents[4];
		
			// A serial that is not a decimal int throws FormatException or OverflowException here,
			// and the exception leaves this handler.
			int serialNumber = int.Parse(serialString);

			// A removed key counts as a detach without any value to check.
			if(e.Reason == SubscriptionNotification.Remove)
			{
				// Only the "attached" key of a device changes the collection; other keys under the
				// same device are ignored.
				if(key == "attached") 
				{
					PhidgetDevice d = new PhidgetDevice(type, serialNumber);

					// remove the phidget from the collection
					Devices.Remove(type, serialNumber);

					// raise the Detach event
					if (null != Detach)
					{
						OnDetach(this, new PhidgetManagerEventArgs(d));
					}
				}
			}
			else
			{
				// Updates with a null value are dropped before the bool cast below, which would
				// otherwise throw.
				if(e.Value == null)  // (bug) this workaround handles a Subscription bug
					return;  
		
				if(key == "attached") 
				{				
					// The value must be a boxed bool; any other type throws InvalidCastException.
					if((bool)e.Value) {
						// create the new phidget device
						PhidgetDevice d = new PhidgetDevice(type, serialNumber);
						Devices.Add(d);
						// raise the Attach event
						if (null != Attach)
						{
							OnAttach(this, new PhidgetManagerEventArgs(d));
						}
					}
					else
					{
						// create the removed phidget device
						PhidgetDevice d = new PhidgetDevice(type, serialNumber);

						// remove the phidget from the collection
						Devices.Remove(type, serialNumber);

						if (null != Detach)
						{
							OnDetach(this, new PhidgetManagerEventArgs(d));
						}
					}
				} 
			}

		}
		
		#endregion

		#region PhidgetManager Methods

		private void initPhidgetManager() 
		{
			message("init PM: " + this.sharedDictionary.Url);

			foreach(SharedDictionary.Entry kvpair in sharedDictionary[Constants.SHAREDDICTIONARY_ROOT + "*"] as IEnumerable) 
			{
				string[] pathComponents = Util.getPathElements(kvpair.Path);

				if(pathComponents.Length < 5) return; // should never occur

				// note: 0 and 1 elements of the path components: "", "sharedphidgets"

				string type = pathComponents[2];
				string serialString = pathComponents[3];
				string key = pathComponents[4];
				
				int serialNumber = int.Parse(serialString);
			
				if(key == "attached") 
				{
					if((bool)kvpair.Value) {
						// create the new phidget device
						PhidgetDevice d = new PhidgetDevice(type, serialNumber);
						Devices.Add(d);
						// raise the Attach event
						if (null != Attach)
						{
							OnAttach(this, new PhidgetManagerEventArgs(d));
						}
					}
					else
					{
						// create the removed phidget device
						PhidgetDevice d = new PhidgetDevice(type, serialNumber);

						// remove the phidget from the collection
						Devices.Remove(type, serialNumber);

						if (null != Detach)
						{
							OnDetach(this, new PhidgetManagerEventArgs(d));
						}
					}
				} 		
			}
		}

		private void message(string message)
		{
			if (Constants.ECHO_MESSAGES)
				Console.WriteLine(this.GetType() + ": " + message);
		}

		#endregion		
	}
}
