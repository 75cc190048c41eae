/*
 * Each update queues on an InputActionManager the state to apply this tick. The single-player
 * version reads the local player's object and id from SystemHolder and queues them as one
 * InputAction. Dispose does nothing.
 */
using System;
using UnityEngine;

public abstract class NetworkManager : IDisposable
{
	public abstract void update(World world, InputActionManager inputActionManager);

	public void Dispose()
	{
	}
}

public class SingleplayerNetworkManager : NetworkManager
{
	public override void update(World world, InputActionManager inputActionManager)
	{
		Transform transform = SystemHolder.instance.playerObject.transform;
		PlayerData player = new PlayerData { id = SystemHolder.instance.playerId, position = transform.position, rotation = transform.eulerAngles };
		inputActionManager.inputActions.Add(new InputAction { player = player });
	}
}
