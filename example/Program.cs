// Does the engine's part: builds the scene that Unity would load, SystemHolder last since its Awake finds the others,
// then runs the player loop.
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		new GameObject().AddComponent<FirstPersonController>();
		new GameObject().AddComponent<GameHud>();
		new GameObject().AddComponent<InteractionModeSelector>();
		new GameObject().AddComponent<MusicManager>();

		GameObject door = new GameObject();
		// Tests.testPropsMoveFromScene expects this door as prop 0, with one node of two points
		// and point 1 fixed to secondNeeded, PowerCell.
		door.AddComponent<PropBehaviour>().PropPrototypeId = PropPrototypeId.DoorDoubleTwinInput;
		DoubleDoorTwinInputBehaviour twinInput = door.AddComponent<DoubleDoorTwinInputBehaviour>();
		twinInput.neededType = ItemType.Oxygen;
		twinInput.secondNeeded = ItemType.PowerCell;

		GameObject rack = new GameObject();
		rack.AddComponent<PropBehaviour>().PropPrototypeId = PropPrototypeId.ToolRack;
		RefreshableLootBehavior loot = rack.AddComponent<RefreshableLootBehavior>();
		// Becomes the rack's storedAmount, 5, once the scene is moved into the World.
		loot.maxAmount = 5;
		loot.itemGiven = ItemType.HackSpike;
		loot.amountPerPull = 1;
		// After sync, the object named ToolRack must sit at this (4, 0, 2).
		rack.transform.position = new Vector3(4, 0, 2);

		GameObject research = new GameObject();
		research.AddComponent<PropBehaviour>().PropPrototypeId = PropPrototypeId.ResearchNode;
		research.AddComponent<ResearchNodeBehaviour>().startingResearchId = 3;
		ConnectionPointBody input = research.AddComponent<ConnectionPointBody>();
		input.fluidType = ItemType.Oxygen;
		// Order matters: point 1 of the research node comes from this second body, which turns the
		// table's second Input into an Output.
		ConnectionPointBody output = research.AddComponent<ConnectionPointBody>();
		output.fluidType = ItemType.PlasmaCell;
		output.connectionPointType = ConnectionPointType.Output;
		research.AddComponent<NodeBody>().connectionPointBodies = new[] { input, output };

		new GameObject().AddComponent<SystemHolder>();
		// Returns once standard input ends.
		PlayerLoop.run();
	}
}
