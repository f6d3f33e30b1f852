/*
 * Gives indexed access to an InterfaceKit's digital inputs, digital outputs and analog sensors.
 * Each indexer returns a new small object that holds only the kit and the index. Its properties
 * call the kit's get and set methods on every access, so nothing is cached, and Count is asked of
 * the kit each time. Digital outputs go through their collection so that setting a state can also
 * report the change.
 */
using System;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// The digital inputs of an InterfaceKit.
	/// </summary>
	public class DigitalInputCollection
	{
		private InterfaceKit ik;

		public DigitalInputCollection(InterfaceKit ik)
		{
			this.ik = ik;
		}

		public int Count
		{
			get { return ik.getNumberOfInputs(); }
		}

		/// <summary>
		/// The index is not checked here; it is passed on to the kit when State is read.
		/// </summary>
		public DigitalInput this[int index]
		{
			get { return new DigitalInput(ik, index); }
		}
	}

	public class DigitalInput
	{
		private InterfaceKit ik;
		private int index;

		internal DigitalInput(InterfaceKit ik, int index)
		{
			this.ik = ik;
			this.index = index;
		}

		public bool State
		{
			get { return ik.getInputState(index); }
		}
	}

	/// <summary>
	/// The digital outputs of an InterfaceKit. Setting an output's state calls the handler with
	/// its index and state.
	/// </summary>
	public class DigitalOutputCollection
	{
		private InterfaceKit ik;
		/// <summary>
		/// Called after each output is set; it is invoked without a null check, so one must be
		/// given.
		/// </summary>
		private BitStateChangeEventHandler outputChange;

		public DigitalOutputCollection(InterfaceKit ik, BitStateChangeEventHandler outputChange)
		{
			this.ik = ik;
			this.outputChange = outputChange;
		}

		public int Count
		{
			get { return ik.getNumberOfOutputs(); }
		}

		public DigitalOutput this[int index]
		{
			get { return new DigitalOutput(this, index); }
		}

		internal bool getState(int index)
		{
			return ik.getOutputState(index);
		}

		internal void setState(int index, bool state)
		{
			// The kit is written first and the handler hears of it afterwards; for output 2 set
			// on, the handler gets Index 2 and State true.
			ik.setOutputState(index, state);
			BitStateChangeEventArgs e = new BitStateChangeEventArgs();
			e.Index = index;
			e.State = state;
			outputChange(this, e);
		}
	}

	public class DigitalOutput
	{
		/// <summary>
		/// Holds the collection rather than the kit, so that setting State runs setState and raises
		/// the handler.
		/// </summary>
		private DigitalOutputCollection outputs;
		private int index;

		internal DigitalOutput(DigitalOutputCollection outputs, int index)
		{
			this.outputs = outputs;
			this.index = index;
		}

		public bool State
		{
			get { return outputs.getState(index); }
			set { outputs.setState(index, value); }
		}
	}

	/// <summary>
	/// The analog sensors of an InterfaceKit.
	/// </summary>
	public class AnalogSensorCollection
	{
		private InterfaceKit ik;

		public AnalogSensorCollection(InterfaceKit ik)
		{
			this.ik = ik;
		}

		public int Count
		{
			get { return ik.getNumberOfSensors(); }
		}

		public AnalogSensor this[int index]
		{
			get { return new AnalogSensor(ik, index); }
		}
	}

	public class AnalogSensor
	{
		private InterfaceKit ik;
		private int index;

		internal AnalogSensor(InterfaceKit ik, int index)
		{
			this.ik = ik;
			this.index = index;
		}

		/// <summary>
		/// The reading, normalized to 0..1000.
		/// </summary>
		public int Value
		{
			get { return ik.getSensorValue(index); }
		}

		/// <summary>
		/// How far the value must move before SensorChange is raised again.
		/// </summary>
		public int Sensitivity
		{
			get { return ik.getSensorChangeTrigger(index); }
			set { ik.setSensorChangeTrigger(index, value); }
		}

		public int NormalizeMinimum
		{
			get { return ik.getSensorNormalizeMinimum(index); }
			set { ik.setSensorNormalizeMinimum(index, value); }
		}

		public int NormalizeMaximum
		{
			get { return ik.getSensorNormalizeMaximum(index); }
			set { ik.setSensorNormalizeMaximum(index, value); }
		}
	}
}
