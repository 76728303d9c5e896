using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace SaveSystem
{
	// Transform look-ups and a compact binary form of primitive arrays (float[,], float[,,], byte[,]...):
	// element type, rank, lengths and raw data, deflated and Base64-encoded.
	public static class Utils
	{
		private static readonly Type[] BinaryTypes = { typeof(float), typeof(byte), typeof(int), typeof(double), typeof(short), typeof(bool), typeof(long), typeof(ushort) };

		public static Transform FindDeepChild(Transform parent, string name)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				if (child.name == name)
				{
					return child;
				}
			}
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform found = FindDeepChild(parent.GetChild(i), name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static string GetTransformPath(Transform root, Transform t)
		{
			string path = string.Empty;
			while (t != null && t != root)
			{
				path = (path.Length == 0) ? t.name : (t.name + "/" + path);
				t = t.parent;
			}
			return path;
		}

		public static string SerializeToBinaryString(object obj)
		{
			Array array = obj as Array;
			int code = (array != null) ? Array.IndexOf(BinaryTypes, array.GetType().GetElementType()) : -1;
			if (code < 0)
			{
				throw new ArgumentException("Only arrays of primitive values are supported, not " + (obj == null ? "null" : obj.GetType().Name));
			}
			using (MemoryStream memory = new MemoryStream())
			{
				using (DeflateStream deflate = new DeflateStream(memory, CompressionLevel.Fastest, true))
				using (BinaryWriter writer = new BinaryWriter(deflate))
				{
					writer.Write((byte)code);
					writer.Write((byte)array.Rank);
					for (int i = 0; i < array.Rank; i++)
					{
						writer.Write(array.GetLength(i));
					}
					byte[] data = new byte[Buffer.ByteLength(array)];
					Buffer.BlockCopy(array, 0, data, 0, data.Length);
					writer.Write(data);
				}
				return Convert.ToBase64String(memory.ToArray());
			}
		}

		public static T DeserializeFromBinaryString<T>(string data)
		{
			using (MemoryStream memory = new MemoryStream(Convert.FromBase64String(data)))
			using (DeflateStream deflate = new DeflateStream(memory, CompressionMode.Decompress))
			using (BinaryReader reader = new BinaryReader(deflate))
			{
				Type elementType = BinaryTypes[reader.ReadByte()];
				int[] lengths = new int[reader.ReadByte()];
				for (int i = 0; i < lengths.Length; i++)
				{
					lengths[i] = reader.ReadInt32();
				}
				Array array = Array.CreateInstance(elementType, lengths);
				byte[] bytes = reader.ReadBytes(Buffer.ByteLength(array));
				Buffer.BlockCopy(bytes, 0, array, 0, bytes.Length);
				return (T)(object)array;
			}
		}
	}
}
