/*
 * Save data for entities, their components and the managers that own them, written to and read
 * from a binary stream. Each class first calls the base ObjectSaveData method, then its own
 * fields, so reading must follow the exact writing order. Counts are written as 32-bit ints ahead
 * of each array, and a manager's data nests entity data, which nests component data.
 */
using System;
using System.IO;
using Unity.Entities;

namespace BelnoTor
{
	[Serializable]
	public class EntityComponentSaveData : ObjectSaveData
	{
		public Guid guid;

		public override void Serialize(BinaryWriter writer)
		{
			base.Serialize(writer);
			// A Guid is written as its 16-byte array, matching the fixed 16-byte read in
			// Deserialize.
			writer.Write(guid.ToByteArray());
		}

		public override void Deserialize(BinaryReader reader)
		{
			base.Deserialize(reader);
			guid = new Guid(reader.ReadBytes(16));
		}
	}

	[Serializable]
	public class EntitySaveData : ObjectSaveData
	{
		public Guid guid;

		public EntityComponentSaveData[] components;

		public object[] constructorParams;

		/// <summary>
		/// Layout: base data, 16-byte guid, component count and components, parameter count and
		/// each parameter through Serializer.
		/// </summary>
		public override void Serialize(BinaryWriter writer)
		{
			base.Serialize(writer);
			writer.Write(guid.ToByteArray());
			writer.Write(components.Length);
			foreach (EntityComponentSaveData data in components) {
				data.Serialize(writer);
			}
			writer.Write(constructorParams.Length);
			foreach (object param in constructorParams) {
				Serializer.Serialize(writer, param);
			}
		}

		public override void Deserialize(BinaryReader reader)
		{
			base.Deserialize(reader);
			guid = new Guid(reader.ReadBytes(16));
			int amount = reader.ReadInt32();
			// Fresh instances are created for each entry before they read their own data from the
			// stream.
			components = new EntityComponentSaveData[amount];
			for (int i = 0; i < amount; i++) {
				components[i] = new EntityComponentSaveData();
				components[i].Deserialize(reader);
			}
			amount = reader.ReadInt32();
			constructorParams = new object[amount];
			for (int i = 0; i < amount; i++) {
				constructorParams[i] = Serializer.Deserialize(reader);
			}
		}
	}

	[Serializable]
	public class ManagerSaveData : ObjectSaveData
	{
		public EntitySaveData[] entities;

		public override void Serialize(BinaryWriter writer)
		{
			base.Serialize(writer);
			// A null array is swapped for an empty one, so a count of 0 is written and reading
			// returns an empty array.
			if (entities == null) {
				entities = new EntitySaveData[0];
			}
			writer.Write(entities.Length);
			foreach (EntitySaveData data in entities) {
				data.Serialize(writer);
			}
		}

		public override void Deserialize(BinaryReader reader)
		{
			base.Deserialize(reader);
			int amount = reader.ReadInt32();
			entities = new EntitySaveData[amount];
			for (int i = 0; i < amount; i++) {
				entities[i] = new EntitySaveData();
				entities[i].Deserialize(reader);
			}
		}
	}
}
