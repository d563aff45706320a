/*
 * Static platform facts and path constants. Both support flags read false until Init sets them to
 * true.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using System;



namespace Zenderia
{
	public class Platform 
	{
		public static bool googleVrSupported { get; private set; }

		public static bool arSupported { get; private set; }

		/// <summary>
		/// Cdecl, for any DllImport declarations that refer to this constant.
		/// </summary>
		public const System.Runtime.InteropServices.CallingConvention DllCallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl;

		public static void Init () { 
			googleVrSupported = true;
			arSupported = true;
		}

		public static bool EnsureCameraPermission()
		{
			// Always reports false, whatever the actual permission state.
			return false;
		}

		[Obsolete("Use more precise factor instead!")]
		public static bool isRetina {
			// Example: 160 dpi gives true, 150 gives false.
			get { return Screen.dpi > 150f; }
		}

		public static bool isTablet {
			get { return false; }
		}

		public const string wwwPrefix = "jar:file://";
		public const string extension = ".and";
		public const string assetExtension = ".and.u3d";
		/// <summary>
		/// Read once, when the class is first initialised.
		/// </summary>
		public static readonly string streamingAssetPath = Application.streamingAssetsPath;
	}
}
