/*
 * Presents one interface kit, as published in the shared dictionary, as a component with digital
 * inputs, digital outputs and analog sensors. Shared-dictionary notifications reach
 * subscription_Notified, which decodes the entry path and either attaches or detaches the kit, or
 * turns the value into an InputChange or SensorChange event. While the kit is detached, the
 * Inputs, Outputs and Sensors collections are null. Sensor readings are rescaled per sensor by
 * normalizeSensorValue, using minimum, maximum and change-trigger settings kept in 32-entry arrays
 * in this object rather than in the dictionary, so every sensor index must be 0..31. Output
 * changes reported by the output collection are forwarded as OutputChange events.
 */
using System;
using System.Linq;
using MeldaRel.Networking;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// Encapsulates shared dictionary access to the properties and events of 
	/// a phidget interface kit connection.
	/// </summary>
	public class InterfaceKit : PhidgetComponent
	{
		private DigitalInputCollection inputs;
		private DigitalOutputCollection outputs;
		private AnalogSensorCollection sensors;
            
        /// <summary>
        /// With the default bounds of 0 and 1000, normalisation leaves a reading unchanged apart
        /// from clamping, and every sensor starts with a change trigger of 60.
        /// </summary>
        private int[] sensorMaximum = Enumerable.Repeat(1000, 32).ToArray();
        private int[] sensorMinimum = new int[32];
        private int[] sensorSensitivity = Enumerable.Repeat(60, 32).ToArray();
        // The value last raised in SensorChange for each sensor, null until one is raised.
        private int?[] sensorLastChange = new int?[32];
		private System.ComponentModel.Container components = null;

        #region Constructors
            public InterfaceKit(System.ComponentModel.IContainer container)
            {
                container.Add(this);
                InitializeComponent();
            }

            public InterfaceKit()
            {
                InitializeComponent();
            }
        #endregion
		#region Component Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion		
        #region Cleanup
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #endregion
        #region public properties

        /// <summary>
        /// Hidden from the property grid; null until the kit attaches and again after it detaches.
        /// </summary>
        [
		System.ComponentModel.Browsable(false)
		]
		public DigitalInputCollection Inputs
		{get{return inputs;}}

		[
		System.ComponentModel.Browsable(false)
		]
		public DigitalOutputCollection Outputs
		{get{return outputs;}}

		[
		System.ComponentModel.Browsable(false)
		]
		public AnalogSensorCollection Sensors
		{get{return sensors;}}
		#endregion
		#region public methods
		/// <summary>
		/// Returns the specific type of skin displaying this InterfaceKit (overrides Phidget).
		/// </summary>
		/// <returns>The Skin capable of rendering InterfaceKit</returns>
		public override System.Type GetSkinType() {
			return typeof(InterfaceKitSkin);
		}
        #endregion

        #region Event notification
        //Input change event
        [System.ComponentModel.Description("Occurs when a digital input value changes.")]
        public event BitStateChangeEventHandler InputChange;

        /// <summary>
        /// Raises the InputChange event.
        /// </summary>
        /// <param name="e">A BitStateChangeEventArgs that contains the event data</param>
        protected virtual void OnInputChange(BitStateChangeEventArgs e) {
            // Each handler is called on its own. A handler whose target needs marshalling is run
            // through Invoke, which waits for it to finish. An exception from any handler is
            // caught and discarded, so the remaining handlers still run.
            if(null != InputChange) {
                Delegate[] tempDelegateArray = InputChange.GetInvocationList();
                foreach (Delegate item in tempDelegateArray) {
                    try {
                        BitStateChangeEventHandler synchronizer = ((BitStateChangeEventHandler)(item));
                        System.ComponentModel.ISynchronizeInvoke target = synchronizer.Target as System.ComponentModel.ISynchronizeInvoke;
                        if ((target != null) && target.InvokeRequired) {
                            target.Invoke(synchronizer, new object[] {
								    this,
								    e});
                        } else {
                            synchronizer(this, e);
                        }
                    } catch {}
                }
            }
        }

        //Output change event
        [System.ComponentModel.Description("Occurs when a digital output value changes.")]
        public event BitStateChangeEventHandler OutputChange;
        
        /// <summary>
        /// Raises the OutputChange event.
        /// </summary>
        /// <param name="e">A BitStateChangeEventArgs that contains the event data</param>
        protected virtual void OnOutputChange(BitStateChangeEventArgs e) {
            if(null != OutputChange) {
                Delegate[] tempDelegateArray = OutputChange.GetInvocationList();
                foreach (Delegate item in tempDelegateArray) {
                    try {
                        BitStateChangeEventHandler synchronizer = ((BitStateChangeEventHandler)(item));
                        System.ComponentModel.ISynchronizeInvoke target = synchronizer.Target as System.ComponentModel.ISynchronizeInvoke;
                        if ((target != null) && target.InvokeRequired) {
                            target.Invoke(synchronizer, new object[] {
								    this,
								    e});
                        } else {
                            synchronizer(this, e);
                        }
                    } catch {}
                }
            }
        }
        

        /// <summary>
        /// Handler given to DigitalOutputCollection in OnAttach. It uses the same dispatch as the
        /// protected overload but passes on the original sender instead of this kit.
        /// </summary>
        private void OnOutputChange(object sender, BitStateChangeEventArgs e)
        {
            if (null != OutputChange)
            {
                Delegate[] tempDelegateArray = OutputChange.GetInvocationList();
                foreach (Delegate item in tempDelegateArray)
                {
                    try
                    {
                        BitStateChangeEventHandler synchronizer = ((BitStateChangeEventHandler)(item));
                        System.ComponentModel.ISynchronizeInvoke target = synchronizer.Target as System.ComponentModel.ISynchronizeInvoke;
                        if ((target != null) && target.InvokeRequired)
                        {
                                target.Invoke(synchronizer, new object[] {
								    sender,
								    e});
                        }
                        else
                        {
                                synchronizer(sender, e);
                        }
                    }
                    catch { }
                }
            }
        }
        
        //The sensor change events
        [System.ComponentModel.Description("Occurs when an analog sensor's value changes with at least the Sensitivity value.")]
        public event IndexSensorChangeEventHandler SensorChange;

        /// <summary>
        /// Uses the same dispatch as OnInputChange; by the time this is called the value is already
        /// normalised and has passed the change-trigger check.
        /// </summary>
        protected virtual void OnSensorChange(IndexSensorChangeEventArgs e) {
            if(null != SensorChange) {
                Delegate[] tempDelegateArray = SensorChange.GetInvocationList();
                foreach (Delegate item in tempDelegateArray) {
                     try {
                         IndexSensorChangeEventHandler synchronizer = ((IndexSensorChangeEventHandler)(item));
                         System.ComponentModel.ISynchronizeInvoke target = synchronizer.Target as System.ComponentModel.ISynchronizeInvoke;
                         if ((target != null) && target.InvokeRequired)
                          {
                              target.Invoke(synchronizer, new object[] {this, e});
                          }
                         else
                          {
                              synchronizer(this, e);
                          }
                    } catch {}
                }
            }
        }
        #endregion

        #region Shared dictionary methods
        internal override void OnAttach(EventArgs e) {
            // The collections are rebuilt on every attach, so a collection obtained before a
            // detach is a different object from the one after the next attach. They are created
            // before base.OnAttach so they already exist when it runs.
            inputs = new DigitalInputCollection(this);
            outputs = new DigitalOutputCollection(this,
                new BitStateChangeEventHandler(OnOutputChange));
            sensors = new AnalogSensorCollection(this);
            base.OnAttach(e);
        }

        internal override void OnDetach(EventArgs e)
        {
            // After this point the public collection properties return null until the next attach.
            inputs = null;
            outputs = null;
            sensors = null;
            base.OnDetach(e);
        }

        internal bool getInputState(int index) {
            // The key is the attribute and the index joined with a slash, for example input/3.
            bool retVal = getSharedDictionaryBoolEntry("input/" + index);
            message("State from digital input " + index + ": " + retVal);
            return retVal;
        }

        internal int getNumberOfInputs() {
            return getSharedDictionaryIntEntry("inputcount");
        }

        internal int getNumberOfSensors() {
            return getSharedDictionaryIntEntry("sensorcount");
        }

        internal int getSensorValue(int index) {
            // The reading is rescaled with the same per-sensor settings used for SensorChange, so
            // polled values and event values agree.
            return normalizeSensorValue(index, getSharedDictionaryIntEntry("sensor/" + index));
        }

        /// <summary>
        /// Scales a reading so that the sensor's normalize minimum gives 0 and its maximum 1000,
        /// held within 0..1000.
        /// </summary>
        private int normalizeSensorValue(int index, int reading) {
            // Example: minimum 200, maximum 700 and reading 450 give (450-200)*1000/500 = 500.
            // Reading 100 gives -200, which is clamped to 0, and reading 900 gives 1400, which is
            // clamped to 1000. Integer division truncates toward zero.
            int value = (reading - sensorMinimum[index]) * 1000 / (sensorMaximum[index] - sensorMinimum[index]);
            return Math.Max(0, Math.Min(1000, value));
        }

        internal int getSensorNormalizeMinimum(int index) {
            return sensorMinimum[index];
        }

        internal int getSensorNormalizeMaximum(int index) {
            return sensorMaximum[index];
        }

        internal int getSensorChangeTrigger(int index) {
            return sensorSensitivity[index];
        }

        internal void setSensorNormalizeMinimum(int index, int val) {
            // New bounds apply to later readings only; values already raised, and the last raised
            // value used by the change trigger, are not rescaled.
            sensorMinimum[index] = val;
        }

        internal void setSensorNormalizeMaximum(int index, int val) {
            sensorMaximum[index] = val;
        }

        internal void setSensorChangeTrigger(int index, int val) {
            // A trigger of 0 or less makes every sensor notification raise SensorChange, because
            // an absolute difference can never be below it.
            sensorSensitivity[index] = val;
        }

        internal int getNumberOfOutputs() {
            return getSharedDictionaryIntEntry("outputcount");
        }

        internal bool getOutputState(int index) {
            bool retVal = getSharedDictionaryBoolEntry("output/" + index);
			message("State from digital output " + index + ": " + retVal);
            return retVal;
        }

        internal void setOutputState(int index, bool state) {
            // The new state is written to the shared dictionary; this method does not raise
            // OutputChange itself.
            notifySharedDictionary("output/" + index, state);
			message("Set interfacekit output " + index + " to: " + state);
        }


        /// <summary>
        /// Path elements used: [2] kit name, compared with Constants.PHIDGET_IF; [3] serial
        /// number; [4] attribute; [5] index, required for input and sensor entries.
        /// </summary>
        internal override void subscription_Notified(object sender, SubscriptionEventArgs e)
        {
            if (e.Reason == SubscriptionNotification.ValueAdd) {
                return; //the first notification is never valid.
            }
			string[] arr = Util.getPathElements(e.Path);
			// Shorter paths are ignored. Input and sensor paths also need element 5, or the index
			// throws.
			if (arr.Length < 5) {
				return;
			}
			string iKitName = arr[2];
			string serialString = arr[3];
			string componentAttribute = arr[4];
            // Removals are handled before the null-value check. Only removal of the attached entry
            // has an effect; any other removed entry is ignored.
            if (e.Reason == SubscriptionNotification.Remove) {
                if (componentAttribute == "attached") {
                    OnDetach(new EventArgs());
                }                
                return;
            }
            if (e.Value == null)
                return;
            if (iKitName == Constants.PHIDGET_IF) {
                if (componentAttribute == "attached") {
                    // The attached value is unboxed as a bool. True attaches and false detaches;
                    // an attach while the kit is already attached rebuilds the collections.
                    bool attachVal = (bool)e.Value;
                    if (attachVal) {
                        OnAttach(new EventArgs());
                    }
                    else {
                        OnDetach(new EventArgs());
                    }
                }
                // Input and sensor values that arrive while the kit is detached are dropped. The
                // attached entry also reaches this point but matches neither branch below.
                if (!this.Attached)
                    return;
                if (componentAttribute == "input") {
                    BitStateChangeEventArgs bse = new BitStateChangeEventArgs();
                    // The index comes from the path, and the state comes from the value, which is
                    // unboxed as a bool.
                    bse.Index = int.Parse(arr[5]);
                    bse.State = (bool)e.Value;
                    OnInputChange(bse);
                }
                else if (componentAttribute == "sensor") {
                    IndexSensorChangeEventArgs isce = new IndexSensorChangeEventArgs();
                    isce.Index = int.Parse(arr[5]);
                    // The raw value is unboxed as an int and normalised before the trigger check,
                    // so the trigger is measured on the 0..1000 scale.
                    isce.Value = normalizeSensorValue(isce.Index, (int)e.Value);
                    // Raised only once the value has moved by the change trigger since the last
                    // one raised for this sensor.
                    int? last = sensorLastChange[isce.Index];
                    // Example with trigger 60 and last raised value 500: 540 is suppressed
                    // (difference 40), while 440 is raised (difference 60) and becomes the new
                    // reference. Because values are compared with the last raised value rather
                    // than the last received one, small steps can add up until they cross the
                    // trigger.
                    if (last.HasValue && Math.Abs(isce.Value - last.Value) < sensorSensitivity[isce.Index])
                        return;
                    sensorLastChange[isce.Index] = isce.Value;
                    OnSensorChange(isce);
                }
            }
        }
        #endregion

    }
}
