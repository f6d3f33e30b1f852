/*
 * Turns shared-dictionary subscription notifications into RFID events. subscription_Notified
 * splits each notification path, handles the attached property by calling OnAttach or OnDetach,
 * and raises OutputChange or Tag while attached. Each event delivers to every subscriber
 * separately, using Invoke where the subscriber's target requires it. Output states are read and
 * written as shared-dictionary entries keyed "output/" plus the index. With UseDelayTime set,
 * repeats of the same tag are held back until DelayTime seconds have passed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

using MeldaRel.Networking;

namespace MeldaRel.SharedPhidgets {
	public class RFID : PhidgetComponent {

		private delegate void NotifyExecuteDelegate(SubscriptionEventArgs e);

		/// <summary>
		/// Stays null until the first OnAttach, so Outputs returns null before then.
		/// </summary>
		private RFIDOutputCollection outputs;
		/// <summary>
		/// Compared only when UseDelayTime is set; empty tags are dropped before the comparison.
		/// </summary>
		private string lastDetectedTag = "";
		private DateTime lastDetectedTime = DateTime.Now;
		private bool useDelayTrigger = false;
		/// <summary>
		/// Measured in seconds; it is multiplied by 1000 to compare with milliseconds, so 1.0 means
		/// 1000 ms.
		/// </summary>
		private float delayTriggerTime = 1.0f;
		public RFID(System.ComponentModel.IContainer container) {
			container.Add(this);
			InitializeComponent();
		}

		public RFID() {
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		[Browsable(false)]
		public RFIDOutputCollection Outputs {
			get { return outputs; }
		}

		public bool UseDelayTime {
			get { return useDelayTrigger; }
			set {
				useDelayTrigger = value;
			}
		}
		public float DelayTime {
			get { return delayTriggerTime; }
			set {
				delayTriggerTime = value;
			}
		}


		#region GUI
		public override Type GetSkinType() {
			return typeof(RFIDSkin);
		}

		// Tag Event
		[Description("Occurs when a valid tag is read by a reader.")]
		public event RFIDTagEventHandler Tag;
		/// <summary>
		/// Each handler runs on its own. A target that needs marshalling is called through a
		/// blocking Invoke, and exceptions are swallowed, so one failing subscriber does not stop
		/// the rest.
		/// </summary>
		protected virtual void OnTag(RFIDTagEventArgs e) {
			if (Tag != null) {
				foreach( RFIDTagEventHandler subscriber in Tag.GetInvocationList() ) {
					ISynchronizeInvoke syncInvoke = subscriber.Target as ISynchronizeInvoke;
					try {
						if( syncInvoke != null && syncInvoke.InvokeRequired ) {
							syncInvoke.Invoke(subscriber, new object[ ] { this, e });
						} else {
							subscriber(this, e);
						}
					} catch {}
				}	
			}	
		}

		public event BitStateChangeEventHandler OutputChange;
		/// <summary>
		/// Same per-subscriber delivery and exception swallowing as OnTag.
		/// </summary>
		protected virtual void OnOutputChange(BitStateChangeEventArgs e) {
			if (OutputChange != null) {
				foreach( BitStateChangeEventHandler subscriber in OutputChange.GetInvocationList() ) {
					ISynchronizeInvoke syncInvoke = subscriber.Target as ISynchronizeInvoke;
					try {
						if( syncInvoke != null && syncInvoke.InvokeRequired ) {
							syncInvoke.Invoke(subscriber, new object[ ] { this, e });
						} else {
							subscriber(this, e);
						}
					} catch {}
				}	
			}
		}
		#endregion		

		
		internal override void OnAttach(EventArgs e) {
			// A new collection is built on every attach, replacing the previous one.
			outputs = new RFIDOutputCollection(this);
			base.OnAttach(e);
		}

		internal override void OnDetach(EventArgs e) {
			base.OnDetach(e);
		}

		internal int getNumberOfOutputs() {
			return getSharedDictionaryIntEntry("outputcount");
		}

		internal bool getOutputState(int index) {
			// For index 2 the key is "output/2".
			bool result = getSharedDictionaryBoolEntry("output/" + index);
			message("State from digital output " + index + ": " + result);
			return result;
		}

		internal void setOutputState(int index, bool state) {
			// This only writes the entry; OutputChange is raised from subscription_Notified, not
			// here.
			notifySharedDictionary("output/" + index, state);
			message("Set interfacekit output " + index + " to: " + state);
		}

		#region Remote Communication
		private void NotifyExecute(SubscriptionEventArgs e) {
		}

		override internal void subscription_Notified(object sender, SubscriptionEventArgs e) {
			// NotifyExecute notifications are ignored here, and the NotifyExecute method is empty.
			if (e.Reason == SubscriptionNotification.NotifyExecute) return;
			string[] elements = Util.getPathElements(e.Path);
			// The path gives the device name at element 2, the serial number at element 3 and the
			// property at element 4. Shorter paths are ignored.
			if (elements.Length < 5) return;
			string name = elements[2];
			string serialString = elements[3];
			string property = elements[4];
			// A removed attached entry detaches the component whatever the device name; other
			// removals are ignored.
			if (e.Reason == SubscriptionNotification.Remove) {
				if (property == "attached") {
					if (Attached) { OnDetach(new EventArgs()); }
				}
				return;
			}
			if ( e.Value == null) return;
			if (name == Constants.PHIDGET_RFID) {
				if (property == "attached") {
					// The value is cast directly, so a non-bool attached value throws.
					bool attachVal = (bool)e.Value;
					if (attachVal) {
						if (!Attached) { OnAttach(new EventArgs()); }
					} else {
						if (Attached) { OnDetach(new EventArgs()); }
					}
				}
				// Output and tag notifications are dropped until the component is attached.
				if (!Attached) return;
				if (property == "output") {
					BitStateChangeEventArgs eventArgs = new BitStateChangeEventArgs();
					// The index comes from a sixth path element, so a path ending in output/3
					// gives Index 3.
					eventArgs.Index = int.Parse(elements[5]);
					eventArgs.State = (bool)e.Value;
					OnOutputChange(eventArgs);
					return;
				}
				if (property == "tag") {
					string tagString = (string)e.Value;
					if (tagString == "") return;
					// Without the delay, every non-empty tag notification fires Tag.
					if (!UseDelayTime) {
						RFIDTagEventArgs eventArgs = new RFIDTagEventArgs(tagString);
						OnTag(eventArgs);
						return;
					} else {
						// A different tag fires at once and restarts the timer.
						if (tagString != this.lastDetectedTag) {
							lastDetectedTag = tagString;
							this.lastDetectedTime = System.DateTime.Now;
							RFIDTagEventArgs eventArgs = new RFIDTagEventArgs(tagString);
							OnTag(eventArgs);
						} else {
							// A repeat fires only when more than DelayTime has passed since the
							// last firing. With a 1.0 s delay and the tag reported every 0.6 s, it
							// fires at 0 s and 1.2 s and is held back at 0.6 s and 1.8 s.
							TimeSpan since = System.DateTime.Now - this.lastDetectedTime;
							if (since.TotalMilliseconds > this.delayTriggerTime * 1000) {
								this.lastDetectedTime = System.DateTime.Now;
								RFIDTagEventArgs eventArgs = new RFIDTagEventArgs(tagString);
								OnTag(eventArgs);
							}
						}
					}
					return;
				}
			}
		}
		#endregion
	}
}
