/*
 * Declares the handler delegates and event argument types for the library's events, with one
 * argument class for each delegate. The device, tag and text arguments take their value in the
 * constructor and only expose it for reading. The bit-state and sensor arguments have settable
 * properties that are filled after construction, as DigitalOutputCollection.setState does.
 */
using System;

namespace MeldaRel.SharedPhidgets
{
	public delegate void PhidgetManagerEventHandler(object sender, PhidgetManagerEventArgs e);

	public class PhidgetManagerEventArgs : EventArgs
	{
		private PhidgetDevice phidgetDevice;

		public PhidgetManagerEventArgs(PhidgetDevice phidgetDevice)
		{
			this.phidgetDevice = phidgetDevice;
		}

		public PhidgetDevice PhidgetDevice
		{
			get { return phidgetDevice; }
		}
	}

	public delegate void PhidgetErrorEventHandler(object sender, PhidgetErrorEventArgs e);

	/// <summary>
	/// Carries no data; handlers learn only that the event occurred.
	/// </summary>
	public class PhidgetErrorEventArgs : EventArgs
	{
	}

	public delegate void BitStateChangeEventHandler(object sender, BitStateChangeEventArgs e);

	public class BitStateChangeEventArgs : EventArgs
	{
		public int Index { get; set; }
		public bool State { get; set; }
	}

	public delegate void IndexSensorChangeEventHandler(object sender, IndexSensorChangeEventArgs e);

	public class IndexSensorChangeEventArgs : EventArgs
	{
		public int Index { get; set; }
		public int Value { get; set; }
	}

	public delegate void RFIDTagEventHandler(object sender, RFIDTagEventArgs e);

	public class RFIDTagEventArgs : EventArgs
	{
		private string tag;

		public RFIDTagEventArgs(string tag)
		{
			this.tag = tag;
		}

		public string Tag
		{
			get { return tag; }
		}
	}

	public delegate void TextLCDEventHandler(object sender, TextLCDEventArgs e);

	public class TextLCDEventArgs : EventArgs
	{
		private string text;

		public TextLCDEventArgs(string text)
		{
			this.text = text;
		}

		public string Text
		{
			get { return text; }
		}
	}
}
