/*
 * Static settings read by the shared-phidget components: the root folder for managed components,
 * trace and design-runtime flags, device-name strings and three colors. These are mutable static
 * fields, not constants, so assigning one at runtime changes it for every reader.
 */
using System.Drawing;

namespace MeldaRel.SharedPhidgets {
	public class Constants {
		
		// a root folder for all your managed components
		public static string SHAREDDICTIONARY_ROOT = "/sharedphidgets/"; 
		
		// a flag that specifies whether all trace messages are written to the output window
		public static bool ECHO_MESSAGES = false;

		public static bool ENABLE_DESIGN_RUNTIME = false;


		/// <summary>
		/// Device-name strings compared with ordinal equality against path elements; RFID checks
		/// element 2 of a notification path against PHIDGET_RFID.
		/// </summary>
		public static string PHIDGET_RFID = "phidgetrfid";
		public static string PHIDGET_IF = "phidgetinterfacekit";
		public static string PHIDGET_SERVO = "phidgetservo";
		public static string PHIDGET_MANAGER = "phidgetmanager";
		public static string PHIDGET_TEXTLCD = "phidgettextlcd";
		public static string PHIDGET_ENCODER = "phidgetencoder";
		public static string PHIDGET_LED = "phidgetled";
		public static string PHIDGET_WEIGHTSENSOR = "phidgetweightsensor";
		public static string PHIDGET_MOTORCONTROL = "phidgetmotorcontrol";
		public static string PHIDGET_CIRCULARTOUCH = "phidgetcirculartouch";
		public static string PHIDGET_TEMPERATURE = "phidgettemperature";
		public static string PHIDGET_TEXTLED = "phidgettextled";
		public static string PHIDGET_PH_SENSOR = "phidgetphsensor";
		/// <summary>
		/// Color.FromArgb with three arguments takes red, green and blue values, with alpha fully
		/// opaque.
		/// </summary>
		public static Color COLOR_RED = Color.FromArgb(230,149,111);
		public static Color COLOR_GREEN = Color.FromArgb(153,211,105);
		public static Color COLOR_GREY = Color.FromArgb(150,150,150);

	}
}
