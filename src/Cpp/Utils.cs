/*
 * Copies arrays out of native memory into managed arrays. A null pointer gives null, and a
 * negative length gives an empty array plus a logged error.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

namespace Cpp {
	public static class Utils {

		private const string ERROR_MSG_NEGATIVE_ARRAY_LENGTH = "Negative array length";

		public static int[] GetIntArrayFromNative(IntPtr array, int length) {
			if (array == IntPtr.Zero) {
				return null;
			}
			if (length < 0) {
				Debug.LogError(ERROR_MSG_NEGATIVE_ARRAY_LENGTH);
				return new int[0];
			}
			var results = new int[length];
			Marshal.Copy(array, results, 0, length);
			return results;
		}

		public static T[] GetNativeArray<T>(IntPtr array, int length) where T : struct {
			if (array == IntPtr.Zero) {
				return null;
			}
			if (length < 0) {
				Debug.LogError(ERROR_MSG_NEGATIVE_ARRAY_LENGTH);
				return new T[0];
			}
			var results = new T[length];
			// Elements are read one at a time, at a stride of the marshaled size: three 12-byte
			// structs are read at offsets 0, 12 and 24.
			var size = Marshal.SizeOf(typeof(T));
			long array_ptr = array.ToInt64();
			for (var i = 0; i < length; i++) {
				results[i] = (T)Marshal.PtrToStructure(new IntPtr(array_ptr), typeof(T));
				array_ptr += size;
			}
			return results;
		}
	}
}
