/*
 * Gives indexed access to an RFID reader's outputs: each indexer call wraps the reader and index
 * in a new RFIDOutput, whose State reads and writes the reader directly, and Count is asked of the
 * reader each time.
 */
using System;

namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// The digital outputs of an RFID reader.
	/// </summary>
	public class RFIDOutputCollection
	{
		private RFID rfid;

		public RFIDOutputCollection(RFID rfid)
		{
			this.rfid = rfid;
		}

		public int Count
		{
			get { return rfid.getNumberOfOutputs(); }
		}

		public RFIDOutput this[int index]
		{
			get { return new RFIDOutput(rfid, index); }
		}
	}

	public class RFIDOutput
	{
		private RFID rfid;
		private int index;

		internal RFIDOutput(RFID rfid, int index)
		{
			this.rfid = rfid;
			this.index = index;
		}

		public bool State
		{
			get { return rfid.getOutputState(index); }
			set { rfid.setOutputState(index, value); }
		}
	}
}
