using System;
using System.Collections;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// The devices that a PhidgetManager tracks. It is changed on the connection's thread, so it
	/// is enumerated through a copy.
	/// </summary>
	public class PhidgetDevices : IEnumerable
	{
		private ArrayList devices = new ArrayList();

		public void Add(PhidgetDevice device)
		{
			lock (devices)
				devices.Add(device);
		}

		/// <summary>
		/// Takes out each device with that name and serial number.
		/// </summary>
		public void Remove(string name, int serialNumber)
		{
			lock (devices)
			{
				for (int i = devices.Count - 1; i >= 0; --i)
				{
					PhidgetDevice device = (PhidgetDevice)devices[i];
					if (device.Name == name && device.SerialNumber == serialNumber)
						devices.RemoveAt(i);
				}
			}
		}

		public void Clear()
		{
			lock (devices)
				devices.Clear();
		}

		public IEnumerator GetEnumerator()
		{
			lock (devices)
				return ((ArrayList)devices.Clone()).GetEnumerator();
		}
	}
}
