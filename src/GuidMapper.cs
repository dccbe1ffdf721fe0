using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace BelnoTor
{
	/// <summary>
	/// Gives objects lasting GUIDs so savegames can refer to them, and finds objects by GUID.
	/// </summary>
	public class GuidMapper
	{
		private class ReferenceComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y)
			{
				return object.ReferenceEquals(x, y);
			}

			public int GetHashCode(object obj)
			{
				return RuntimeHelpers.GetHashCode(obj);
			}
		}

		public static GuidMapper instance { get; } = new GuidMapper();

		private readonly Dictionary<object, Guid> _guids = new Dictionary<object, Guid>(new GuidMapper.ReferenceComparer());

		private readonly Dictionary<Guid, object> _objects = new Dictionary<Guid, object>();

		/// <summary>
		/// The object's GUID, made on first request; Guid.Empty for null.
		/// </summary>
		public Guid GetGUIDForObject(object obj)
		{
			if (obj == null)
			{
				return Guid.Empty;
			}
			Guid guid;
			if (!this._guids.TryGetValue(obj, out guid))
			{
				guid = Guid.NewGuid();
				this._guids[obj] = guid;
				this._objects[guid] = obj;
			}
			return guid;
		}

		/// <summary>
		/// Gives the object the GUID a savegame stored for it, in place of any it had.
		/// </summary>
		public void Register(object obj, Guid guid)
		{
			Guid old;
			if (this._guids.TryGetValue(obj, out old))
			{
				this._objects.Remove(old);
			}
			this._guids[obj] = guid;
			this._objects[guid] = obj;
		}

		public bool TryGetObjectByGUID<T>(Guid guid, out T obj)
		{
			object found;
			if (this._objects.TryGetValue(guid, out found) && found is T)
			{
				obj = (T)found;
				return true;
			}
			obj = default(T);
			return false;
		}

		public T GetObjectByGuid<T>(Guid guid)
		{
			T obj;
			this.TryGetObjectByGUID<T>(guid, out obj);
			return obj;
		}

		/// <summary>
		/// Reads a GUID written as 16 bytes and finds its object.
		/// </summary>
		public bool TryRead<T>(BinaryReader reader, out T obj)
		{
			return this.TryGetObjectByGUID<T>(new Guid(reader.ReadBytes(16)), out obj);
		}
	}
}
