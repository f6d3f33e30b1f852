using System;
using System.Diagnostics;

namespace MeldaRel.SharedPhidgets
{
	public class Util
	{
		/// <summary>
		/// True only inside the Visual Studio designer, and while the design time run is not
		/// enabled in Constants.
		/// </summary>
		public static bool InDevelopmentEnvironment
		{
			get
			{
				return !Constants.ENABLE_DESIGN_RUNTIME && Process.GetCurrentProcess().ProcessName == "devenv";
			}
		}

		/// <summary>
		/// The address in the environment variable SHAREDDICTIONARY_SERVER, or "" when it is unset.
		/// </summary>
		public static string getDefaultServer()
		{
			string server = Environment.GetEnvironmentVariable("SHAREDDICTIONARY_SERVER");
			return server == null ? "" : server;
		}

		public static string[] getPathElements(string path)
		{
			return path.Split('/');
		}
	}
}
