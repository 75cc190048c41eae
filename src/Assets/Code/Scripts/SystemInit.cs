/// <summary>
/// Fills PropLogic.nodeTable, which setupProp reads, so it must run before props are set up or they
/// get no nodes. Each listed prototype gets one node whose inner array gives its points'
/// directions; prototypes not listed, such as ToolRack, get none.
/// </summary>
public static class SystemInit
{
	public static void init()
	{
		foreach (PropPrototypeId id in new[] { PropPrototypeId.DoorSingle, PropPrototypeId.DoorDouble, PropPrototypeId.DoorGarage, PropPrototypeId.TeleportPad, PropPrototypeId.EndGoalSink })
			PropLogic.nodeTable[id] = new[] { new[] { ConnectionPointType.Input } };
		PropLogic.nodeTable[PropPrototypeId.DoorDoubleTwinInput] = new[] { new[] { ConnectionPointType.Input, ConnectionPointType.Input } };
		PropLogic.nodeTable[PropPrototypeId.SourceMulti] = new[] { new[] { ConnectionPointType.Output, ConnectionPointType.Output, ConnectionPointType.Output } };
		// the scene's NodeBody sets the types of the research node's points
		PropLogic.nodeTable[PropPrototypeId.ResearchNode] = new[] { new[] { ConnectionPointType.Input, ConnectionPointType.Input } };
	}
}
