/*
 * Keeps game state in fixed-size pools of unmanaged structs addressed by typed index handles, and
 * World.get turns a handle into a pointer into its pool. save writes each pool as its count
 * followed by the raw bytes of the used slots: players, props, nodes, then connection points. load
 * reads them back in the same order into the existing buffers, so pointers taken earlier see the
 * loaded data.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

public struct Handle<T>
{
	public int index;
}

// allocated once and never moved, so the pointers that World.get returns stay valid
public unsafe class Pool<T> where T : unmanaged
{
	public T* items;
	public int count;
	int capacity;

	public Pool(int capacity)
	{
		this.capacity = capacity;
		items = (T*)NativeMemory.AllocZeroed((nuint)(capacity * sizeof(T)));
	}

	public Handle<T> allocate()
	{
		SUtil.ReleaseAssert(count < capacity, "Pool: full");
		return new Handle<T> { index = count++ };
	}

	public T get(int index)
	{
		return items[index];
	}

	public void save(BinaryWriter writer)
	{
		writer.Write(count);
		writer.Write(new ReadOnlySpan<byte>(items, count * sizeof(T)));
	}

	public void load(BinaryReader reader)
	{
		count = reader.ReadInt32();
		var bytes = new Span<byte>(items, capacity * sizeof(T));
		// Clearing the whole buffer first leaves slots past count zeroed, as at allocation.
		bytes.Clear();
		// Short data makes ReadExactly throw, and a saved count above capacity makes Slice throw
		// first.
		reader.BaseStream.ReadExactly(bytes.Slice(0, count * sizeof(T)));
	}
}

public class WorldData
{
	public Pool<PlayerData> players = new Pool<PlayerData>(32);
}

public unsafe partial class World
{
	public WorldData data = new WorldData();
	public Pool<Prop> props = new Pool<Prop>(1024);
	public Pool<Node> nodes = new Pool<Node>(4096);
	public Pool<ConnectionPoint> connectionPoints = new Pool<ConnectionPoint>(16384);

	public Prop* get(Handle<Prop> handle)
	{
		return props.items + handle.index;
	}

	public Node* get(Handle<Node> handle)
	{
		return nodes.items + handle.index;
	}

	public ConnectionPoint* get(Handle<ConnectionPoint> handle)
	{
		return connectionPoints.items + handle.index;
	}

	public byte[] save()
	{
		var stream = new MemoryStream();
		var writer = new BinaryWriter(stream);
		data.players.save(writer);
		props.save(writer);
		nodes.save(writer);
		connectionPoints.save(writer);
		return stream.ToArray();
	}

	public void load(byte[] bytes)
	{
		var reader = new BinaryReader(new MemoryStream(bytes));
		data.players.load(reader);
		props.load(reader);
		nodes.load(reader);
		connectionPoints.load(reader);
	}
}
