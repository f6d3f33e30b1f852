using System;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// A device that the server publishes. Its properties are read from the device's entries in
	/// the shared dictionary each time they are asked.
	/// </summary>
	public class PhidgetDevice
	{
		private string name;
		private int serialNumber;
		private bool attachedToComponent = false;

		public PhidgetDevice(string name, int serialNumber)
		{
			this.name = name;
			this.serialNumber = serialNumber;
		}

		public string Name
		{
			get { return name; }
		}

		public int SerialNumber
		{
			get { return serialNumber; }
		}

		public bool Attached
		{
			get { return Convert.ToBoolean(getEntry("attached")); }
		}

		public float Version
		{
			get { return Convert.ToSingle(getEntry("version")); }
		}

		public string Location
		{
			get { return Convert.ToString(getEntry("location")); }
		}

		public string Owner
		{
			get { return Convert.ToString(getEntry("owner")); }
		}

		public string Keywords
		{
			get { return Convert.ToString(getEntry("keywords")); }
		}

		public bool AttachedToComponent
		{
			get { return attachedToComponent; }
			set { attachedToComponent = value; }
		}

		/// <summary>
		/// The path of this device's entry of that name.
		/// </summary>
		internal string getPath(string entryName)
		{
			return Constants.SHAREDDICTIONARY_ROOT + name + "/" + serialNumber + "/" + entryName;
		}

		/// <summary>
		/// The value of this device's entry of that name, or null when it is missing.
		/// </summary>
		internal object getEntry(string entryName)
		{
			return SharedDictionaryConnection.getInstance().getSharedDictionary()[getPath(entryName)];
		}
	}
}
