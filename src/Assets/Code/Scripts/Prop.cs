/*
 * Holds the plain-data records a World keeps for props, nodes and connection points, with the
 * enums they use. A prop's nodes and a node's points sit in consecutive pool slots, so each record
 * keeps only a first handle and a count, and getNode or getConnectionPoint add an offset to it.
 * PropData overlays one record per prototype at offset 0, so only the record that matches
 * prototypeId is meaningful.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public enum PropPrototypeId
{
	DoorSingle,
	DoorDouble,
	DoorGarage,
	DoorDoubleTwinInput,
	TeleportPad,
	SourceMulti,
	EndGoalSink,
	ResearchNode,
	ToolRack,
	OverheadLocker,
	OxyRack,
	LootablePanel,
	CanisterRack,
	CollectableGreenSlate,
	CollectableHackSpike,
	CollectableOverrideModule,
	CollectablePowerCell,
	CollectableStruct,
	CollectablePlasmaCell,
	CollectableComponent,
	CollectableGeneric,
	JunkObject,
}

/// <summary>
/// Stored as a byte, which lets ConnectionPoint fit itemType and isStaticItemType into bytes 4 and
/// 5 of its 8.
/// </summary>
public enum ItemType : byte
{
	None,
	GreenSlate,
	HackSpike,
	OverrideModule,
	PowerCell,
	Struct,
	PlasmaCell,
	Component,
	Oxygen,
}

public enum ConnectionPointType
{
	Input,
	Output,
}

public struct TelepadData
{
	public int group;
}

public struct RefreshableData
{
	public int maxAmount;
	public ItemType givenItem;
	public int amountPerPull;
	public int storedAmount;
}

public struct CollectableData
{
	public ItemType givenItem;
	public int amount;
}

public struct JunkData
{
	public byte givenItem;
	public byte neededItem;
	public int meshIndex;
}

public struct ResearchNodeData
{
	public int researchId;
}

// what a prop holds depends on its prototype
[StructLayout(LayoutKind.Explicit)]
public struct PropData
{
	[FieldOffset(0)] public TelepadData telepad;
	[FieldOffset(0)] public RefreshableData refreshable;
	[FieldOffset(0)] public CollectableData collectable;
	[FieldOffset(0)] public JunkData junk;
	[FieldOffset(0)] public ResearchNodeData researchNode;
}

public struct Prop
{
	public PropPrototypeId prototypeId;
	public Vector3 position;
	public Vector3 eulerRotation;
	public int nodeCount;
	public Handle<Node> firstNode;
	public PropData data;

	public Handle<Node> getNode(int i)
	{
		// Expects i below nodeCount, since a prop's nodes run consecutively from firstNode.
		return new Handle<Node> { index = firstNode.index + i };
	}
}

public struct Node
{
	public int connectionPointCount;
	public Handle<ConnectionPoint> firstConnectionPoint;

	public Handle<ConnectionPoint> getConnectionPoint(int i)
	{
		return new Handle<ConnectionPoint> { index = firstConnectionPoint.index + i };
	}
}

public struct ConnectionPoint
{
	public ConnectionPointType connectionType;
	public ItemType itemType;
	/// <summary>
	/// A byte rather than a bool; setStaticItemType sets it to 1.
	/// </summary>
	public byte isStaticItemType;

	// the level fixes this point's item type
	public void setStaticItemType(World world, ItemType type)
	{
		itemType = type;
		isStaticItemType = 1;
	}
}
