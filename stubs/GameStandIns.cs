// Stand-ins for the game's parts that rest on what the engine stand-in lacks (renderer, physics, audio, UI), the
// pipe simulation, and the multiplayer server.
using UnityEngine;

public class FirstPersonController : MonoBehaviour
{
	public void teleport(Vector3 position, Vector3 rotation)
	{
		transform.position = position;
		transform.eulerAngles = rotation;
	}

	// no physics here to cast against
	public void updateRaycast()
	{
	}
}

public class InteractionModeSelector : MonoBehaviour
{
	public void doUpdate()
	{
	}
}

public class GameHud : MonoBehaviour
{
	public void doUpdate()
	{
	}
}

public class MusicManager : MonoBehaviour
{
	public void doUpdate()
	{
	}
}

// no pipes are laid and no other player joins here
public class PipeSyncer
{
	public PipeSyncer(World world)
	{
	}

	public void sync()
	{
	}
}

public class OtherPlayerSyncer
{
	public OtherPlayerSyncer(World world)
	{
	}

	public void sync()
	{
	}
}

public partial class World
{
	public void update()
	{
	}
}

// no sockets: hosting and joining play on as single player
public class Server : SingleplayerNetworkManager
{
}

public class Client : SingleplayerNetworkManager
{
	public Client(string host)
	{
		Debug.Log("No server to join at " + host + ", playing on as single player");
	}
}
