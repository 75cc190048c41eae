/*
 * Queues player states, and apply copies each one into the world's player pool by id, then empties
 * the queue.
 */
using System.Collections.Generic;

// one player's state for the tick
public struct InputAction
{
	public PlayerData player;
}

public class InputActionManager
{
	public List<InputAction> inputActions = new List<InputAction>();

	public static unsafe void apply(World world, List<InputAction> actions)
	{
		Pool<PlayerData> players = world.data.players;
		foreach (InputAction action in actions)
		{
			int slot = 0;
			while (slot < players.count && players.items[slot].id != action.player.id)
				slot++;
			// allocate hands out index count, which equals slot here, so a new id lands at the
			// end.
			if (slot == players.count)
				players.allocate();
			players.items[slot] = action.player;
		}
		actions.Clear();
	}
}
