/*
 * Builds one window that places each skin at a fixed pixel position and binds it to a component.
 * The interface kit, circular touch and sensor graph skins share one InterfaceKit, while the RFID
 * and text LCD skins each get their own. Main passes the first command-line argument, if there is
 * one, as the server address, and it is handed to the connection manager once the form loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MeldaRel.SharedPhidgets.Example
{
	/// <summary>
	/// One window with every skin of the library, each bound to its component.
	/// </summary>
	public class ExampleForm : Form
	{
		private ConnectionManager connectionManager = new ConnectionManager();

		public ExampleForm(string address)
		{
			Text = "Shared Phidgets";
			ClientSize = new Size(1500, 900);

			InterfaceKit interfaceKit = new InterfaceKit();
			RFID rfid = new RFID();
			TextLCD textLCD = new TextLCD();

			ConnectionManagerSkinSmall connectionSkin = new ConnectionManagerSkinSmall();
			PhidgetManagerSkin managerSkin = new PhidgetManagerSkin();
			RFIDSkin rfidSkin = new RFIDSkin();
			InterfaceKitSkin interfaceKitSkin = new InterfaceKitSkin();
			CircularTouchSkin circularTouchSkin = new CircularTouchSkin();
			SensorGraphSkin sensorGraphSkin = new SensorGraphSkin();
			TextLCDSkin textLCDSkin = new TextLCDSkin();

			Place(connectionSkin, 8, 8);
			Place(managerSkin, 8, 48);
			Place(rfidSkin, 8, 504);
			Place(interfaceKitSkin, 544, 8);
			Place(circularTouchSkin, 1152, 8);
			Place(sensorGraphSkin, 544, 432);
			Place(textLCDSkin, 1104, 432);

			interfaceKitSkin.InterfaceKit = interfaceKit;
			circularTouchSkin.InterfaceKit = interfaceKit;
			sensorGraphSkin.SensorNumberA = 0;
			sensorGraphSkin.InterfaceKit = interfaceKit;
			rfidSkin.RFID = rfid;
			textLCDSkin.TextLCD = textLCD;

			// Without an address the user connects with the Connect button.
			if (address != null)
				Load += delegate { connectionManager.SharedDictionaryURL = address; };
		}

		/// <summary>
		/// Controls are added in call order, so the skins placed first come first in the form's
		/// Controls collection.
		/// </summary>
		private void Place(Control skin, int x, int y)
		{
			skin.Location = new Point(x, y);
			Controls.Add(skin);
		}

		[STAThread]
		public static void Main(string[] args)
		{
			// With no arguments the address is null, so none is set and the user connects from the
			// connection skin.
			Application.Run(new ExampleForm(args.Length > 0 ? args[0] : null));
		}
	}
}
