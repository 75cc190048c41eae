using System.Collections.Generic;

public static class PropLogic
{
	// each node of a prototype, with the types of its connection points
	public static Dictionary<PropPrototypeId, ConnectionPointType[][]> nodeTable = new Dictionary<PropPrototypeId, ConnectionPointType[][]>();

	// allocated one after another, as getNode and getConnectionPoint expect
	public static unsafe void setupProp(World world, Prop* prop)
	{
		// A prototype missing from nodeTable gets no nodes, as ToolRack does.
		ConnectionPointType[][] nodeTypes = nodeTable.GetValueOrDefault(prop->prototypeId, new ConnectionPointType[0][]);
		prop->nodeCount = nodeTypes.Length;
		// Read before allocating, so it equals the index that the first allocate returns.
		prop->firstNode.index = world.nodes.count;
		foreach (ConnectionPointType[] types in nodeTypes)
		{
			Node* node = world.get(world.nodes.allocate());
			node->connectionPointCount = types.Length;
			node->firstConnectionPoint.index = world.connectionPoints.count;
			foreach (ConnectionPointType type in types)
				world.get(world.connectionPoints.allocate())->connectionType = type;
		}
	}
}
