/*
 * Builds a collect-items objective for a flow graph. When a prefab is set, it can first seed a
 * world-group target with the requested items, then spawns the prefab under the dynamic objects
 * root and copies the inputs and node settings onto it. For world-group targets it fills in a
 * missing prologue or epilogue. The objective is wrapped in a condition description that is passed
 * to EpilogueAsDialog.Set with the dialog setting.
 */
using System;
using FlowCanvas;
using FlowCanvas.Nodes;
using ParadoxNotion.Design;

namespace FlowCanvas.Nodes
{
	[Category("Objectives")]
	public class CollectItems_Condition : PureFunctionNode<ConditionGroup.ConditionDescription, ResourceBasedBehaviour, CollectItems.ItemToCollect[], bool, bool, string, string, bool, EpilogueAsDialog, bool>
	{
		public CollectItems Prefab;

		public CollectItems.EDeliveryType DeliveryType;

		public bool ForceComplete = false;

		public bool Ordered = false;

		public bool Required = true;

		public override ConditionGroup.ConditionDescription Invoke(ResourceBasedBehaviour target, CollectItems.ItemToCollect[] itemsToCollect, bool disposeOnDelivery, bool verifyThatItemsExists, 
		                                                           string epilogue, string prologue, bool hideEpilogue, EpilogueAsDialog epilogueAsDialog, bool autoIncreaseSearchRadius)
		{
			// Without a prefab nothing is spawned and the node returns null instead of a
			// description.
			if (Prefab == null)
			{ return null; }

			if (verifyThatItemsExists && target is WorldGroup)
			{ CheckAddItemsToWorldGroup.CheckAddItemsToGroup(target as WorldGroup, itemsToCollect); }

			CollectItems collectItems = UnityEngine.Object.Instantiate<CollectItems>(Prefab, DynamicObjectsRoot.Instance.Transform);
			collectItems.Target = target;
			collectItems.ItemsToCollect = itemsToCollect;
			collectItems.DeliveryType = DeliveryType;
			collectItems.DisposeOnDelivery = disposeOnDelivery;
			collectItems.AutoIncreaseItemSourceRadius = autoIncreaseSearchRadius;

			// An empty string still overwrites the prefab's text here; only null keeps it.
			if (prologue != null)
			{ collectItems.Prologue = prologue; }

			if (epilogue != null)
			{ collectItems.Epilogue = epilogue; }

			if (target is WorldGroup)
			{
				WorldGroup group = target as WorldGroup;
				// The steal prologue is used only when no prologue was given and the group lists
				// the player's faction as an enemy. The epilogue default below has no faction
				// check.
				if (string.IsNullOrEmpty(prologue) && group.EnemyFactions.Has(PlayerActions.Instance.entity.Faction))
				{ collectItems.Prologue = "$CollectItems_Steal".Localize(); }

				if (string.IsNullOrEmpty(epilogue))
				{ collectItems.Epilogue = "$CollectItems_StealFrom".Localize() + target.Name; }
			}

			// The description's epilogue is the raw input, not the localized default set on the
			// objective, and hideEpilogue blanks it.
			return EpilogueAsDialog.Set(epilogueAsDialog, new ConditionGroup.ConditionDescription
				{
					Condition = collectItems, ForceComplete = ForceComplete, Ordered = Ordered, Required = Required, Epilogue = hideEpilogue ? string.Empty : epilogue
				});
		}
	}
}
