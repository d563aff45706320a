/*
 * Converts objects to and from byte arrays with BinaryFormatter, and provides serializable mirror
 * classes for AR matrices and plane anchors, with implicit conversions both ways. Serialization
 * accepts any serializable object. Deserialize installs a binder that resolves each type named in
 * the stream only if it comes from this assembly or is a value type, a string, or an array of
 * these; any other type throws SerializationException. The plane anchor class reuses the matrix
 * conversion for its world transform.
 */
using UnityEngine.XR.iOS;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.IO;
using System;
using UnityEngine;

namespace Utils
{
	public static class ObjectSerializationExtension
	{
		private sealed class RestrictedBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// An unknown name makes GetType return null, which is rejected the same way as a
				// disallowed type.
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !IsAllowed(type))
				{
					throw new SerializationException("Type not allowed: " + typeName);
				}
				return type;
			}

			private static bool IsAllowed(Type type)
			{
				// Arrays are judged by their element type, so int[][] recurses down to int.
				if (type.IsArray) return IsAllowed(type.GetElementType());
				return type.Assembly == typeof(RestrictedBinder).Assembly || type.IsValueType || type == typeof(string);
			}
		}

		public static byte[] SerializeToByteArray(this object obj)
		{
			// Null maps to null, as it also does in Deserialize.
			if (obj == null) return null;
			var bf = new BinaryFormatter();
			using (var ms = new MemoryStream())
			{
				bf.Serialize(ms, obj);
				return ms.ToArray();
			}
		}

		public static T Deserialize<T>(this byte[] byteArray) where T : class
		{
			if (byteArray == null) return null;

			using (var memStream = new MemoryStream())
			{
				var binForm = new BinaryFormatter();
				binForm.Binder = new RestrictedBinder();
				memStream.Write(byteArray, 0, byteArray.Length);
				// Rewinds after writing; otherwise Deserialize would start reading at the end of
				// the stream.
				memStream.Seek(0, SeekOrigin.Begin);
				// Throws InvalidCastException when the root object is not a T.
				var obj = (T)binForm.Deserialize(memStream);
				return obj;
			}
		}
	}

	[Serializable]
	public class serializableUnityARMatrix4x4
	{
		public SerializableVector4 column0;
		public SerializableVector4 column1;
		public SerializableVector4 column2;
		public SerializableVector4 column3;

		public serializableUnityARMatrix4x4(SerializableVector4 v0, SerializableVector4 v1, SerializableVector4 v2, SerializableVector4 v3)
		{
			column0 = v0;
			column1 = v1;
			column2 = v2;
			column3 = v3;

		}
		public static implicit operator serializableUnityARMatrix4x4(UnityARMatrix4x4 rValue)
		{
			return new serializableUnityARMatrix4x4( (SerializableVector4)rValue.column0, (SerializableVector4)rValue.column1, (SerializableVector4)rValue.column2, (SerializableVector4)rValue.column3);
		}

		public static implicit operator UnityARMatrix4x4(serializableUnityARMatrix4x4 rValue)
		{
			return new UnityARMatrix4x4(rValue.column0, rValue.column1, rValue.column2, rValue.column3);
		}

		public static implicit operator serializableUnityARMatrix4x4(Matrix4x4 rValue)
		{
			// Columns 0 to 3 map to column0 to column3, so the layout survives conversion in both
			// directions.
			return new serializableUnityARMatrix4x4(rValue.GetColumn(0), rValue.GetColumn(1), rValue.GetColumn(2), rValue.GetColumn(3));
		}

		public static implicit operator Matrix4x4(serializableUnityARMatrix4x4 rValue)
		{
			return new Matrix4x4(rValue.column0, rValue.column1, rValue.column2, rValue.column3);
		}
	}

	[Serializable]
	public class serializableUnityARPlaneAnchor
	{
		public serializableUnityARMatrix4x4 worldTransform;
		public SerializableVector4 center;
		public SerializableVector4 extent;
		public ARPlaneAnchorAlignment planeAlignment;
		public byte[] identifierStr;

		public serializableUnityARPlaneAnchor(serializableUnityARMatrix4x4 wt, SerializableVector4 ctr, SerializableVector4 ext, ARPlaneAnchorAlignment apaa, byte[] idstr)
		{
			worldTransform = wt;
			center = ctr;
			extent = ext;
			planeAlignment = apaa;

			identifierStr = idstr;
		}

		public static implicit operator serializableUnityARPlaneAnchor(ARPlaneAnchor rValue)
		{
			var wt = (serializableUnityARMatrix4x4)rValue.transform;
			// w is set to 1 here and dropped when converting back.
			var ctr = new SerializableVector4(rValue.center.x, rValue.center.y, rValue.center.z, 1.0f);
			var ext = new SerializableVector4(rValue.extent.x, rValue.extent.y, rValue.extent.z, 1.0f);
			// The identifier travels as UTF-8 bytes and is decoded with the same encoding on the
			// way back.
			var str = Encoding.UTF8.GetBytes(rValue.identifier);


			return new serializableUnityARPlaneAnchor(wt, ctr, ext, rValue.alignment, str);
		}

		public static implicit operator ARPlaneAnchor(serializableUnityARPlaneAnchor rValue)
		{
			ARPlaneAnchor retValue;
			retValue.identifier = System.Text.Encoding.UTF8.GetString(rValue.identifierStr);
			retValue.center = new Vector3(rValue.center.x, rValue.center.y, rValue.center.z);
			retValue.extent = new Vector3(rValue.extent.x , rValue.extent.y, rValue.extent.z );
			retValue.alignment = rValue.planeAlignment;
			retValue.transform = (Matrix4x4)rValue.worldTransform;
			return retValue;
		}
	}
}
