using UnityEngine;

/// <summary>
/// Must stay unmanaged, because Pool stores and saves it as raw bytes.
/// </summary>
public struct PlayerData
{
	public NetUid id;
	public Vector3 position;
	public Vector3 rotation;
}

// what a client sends the server each tick
public unsafe struct ClientToServerPacket
{
	public PlayerData player;
	public int inputActionCount;
	public fixed byte inputActions[156];
}
