/*
 * A FlowCanvas node that, when In fires, reads its inputs, spawns a world group or object through
 * WorldAI.tryToCreateGroupOrObject, and exposes what was spawned on the World Group output. If
 * requested, it then turns the spawned group toward the nearest point on the nearest road. Flow
 * continues through Out whether or not spawning worked. The output port reads a field, so it
 * reports the latest spawn until In fires again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FlowCanvas.Nodes
{
	[ParadoxNotion.Design.Category("Extensions")]
	public class CreateWorldGroup : EventNode
	{
		protected override void RegisterPorts()
		{
			ValueInput<MinMaxInt> unitsIn = base.AddValueInput<MinMaxInt>("Units", string.Empty);
			ValueInput<WorldGroup> prefabIn = base.AddValueInput<WorldGroup>("Prefab", string.Empty);
			ValueInput<MinMaxFloat> radiusIn = base.AddValueInput<MinMaxFloat>("Spawn Radius", string.Empty);
			ValueInput<Vector3> positionIn = base.AddValueInput<Vector3>("Position", string.Empty);
			ValueInput<LootList> lootListIn = base.AddValueInput<LootList>("Loot List", string.Empty);
			ValueInput<float> distanceToRoadIn = base.AddValueInput<float>("Distance to road", string.Empty);
			ValueInput<int> minPlanePointsIn = base.AddValueInput<int>("Min Plane points", string.Empty);
			ValueInput<int> minBigPlanePointsIn = base.AddValueInput<int>("Min Big Plane points", string.Empty);
			ValueInput<bool> placeOnPlanePointIn = base.AddValueInput<bool>("Place on plane point", string.Empty);
			ValueInput<bool> placeOnBigPlanePointIn = base.AddValueInput<bool>("Place on big plane point", string.Empty);
			ValueInput<bool> placeOnRoadPointIn = base.AddValueInput<bool>("Place on road point", string.Empty);
			ValueInput<bool> alignToNearestRoadIn = base.AddValueInput<bool>("Align to nearest road", string.Empty);
			ValueInput<float> betterSpotRadiusIn = base.AddValueInput<float>("Better spot radius", string.Empty);
			ValueInput<WorldDescription.ESpotSize> betterSpotSizeIn = base.AddValueInput<WorldDescription.ESpotSize>("Better spot size", string.Empty);
			base.AddValueOutput<WorldGroup>("World Group", () => this.result, string.Empty);
			FlowOutput output = base.AddFlowOutput("Out", string.Empty);
			base.AddFlowInput("In", delegate(Flow f)
			{
				// The same random count goes both to the spawn call and to the loot list's
				// GetItems.
				int units = unitsIn.value.RandomValue();
				MinMaxFloat radius = radiusIn.value;
				List<WorldGroup.ItemAmountDescription> list;
				// With no loot list, an empty list is passed instead of null.
				if (lootListIn.value != null)
				{
					list = lootListIn.value.GetItems(units, false);
				}
				else
				{
					list = new List<WorldGroup.ItemAmountDescription>();
				}
				// The cast truncates toward zero, so 2.9 becomes 2.
				int distanceToRoad = (int)distanceToRoadIn.value;
				// The as-cast yields null when the created object is not a WorldGroup, and that
				// also skips the road alignment below.
				this.result = WorldAI.tryToCreateGroupOrObject(units, prefabIn.value, radius.Min, radius.Max, positionIn.value, list, distanceToRoad, minPlanePointsIn.value, minBigPlanePointsIn.value, placeOnPlanePointIn.value, placeOnBigPlanePointIn.value, placeOnRoadPointIn.value, betterSpotRadiusIn.value, betterSpotSizeIn.value, Vector3.zero, null, false, null, null, -1f, null, null, -1f) as WorldGroup;
				if (this.result != null && alignToNearestRoadIn.value)
				{
					WorldDescription.NodeDescription nodeAtPosition = WorldDescription.Instance.getNodeAtPosition(this.result.cachedTransform.position);
					// When NearestRoadNode is -1, the spawned rotation is left unchanged.
					if (nodeAtPosition.NearestRoadNode != -1)
					{
						WorldDescription.NodeDescription nodeDescription = WorldDescription.Instance.Nodes[nodeAtPosition.NearestRoadNode];
						Vector3 roadPoint = nodeDescription.RoadPoints.NearestPoint(this.result.cachedTransform.position, -1f);
						// The direction to the road point goes through ToPlaneXZ before it is
						// normalized and used as forward.
						this.result.cachedTransform.forward = (roadPoint - this.result.cachedTransform.position).ToPlaneXZ().normalized;
					}
				}
				// This runs on success and on failure alike, so downstream nodes should check
				// World Group for null.
				output.Call(f);
			}, string.Empty);
		}

		/// <summary>
		/// Stays null before the first In call and after a failed spawn.
		/// </summary>
		private WorldGroup result;
	}
}
