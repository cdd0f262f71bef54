/*
 * Pure FlowCanvas nodes under Extensions: identity checks on game objects or components, boolean
 * negation, and FSMOwner lookup.
 */
using UnityEngine;
using FlowCanvas;
using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;

namespace FlowCanvas.Nodes
{
	[Category("Extensions")]
	public class CheckObject : PureFunctionNode<bool, GameObject, GameObject>
	{
		public override bool Invoke(GameObject o1, GameObject o2)
		{
			// Unity's overloaded equality compares object identity and treats a destroyed object
			// as equal to null.
			return o1 == o2;
		}
	}
	
	[Category("Extensions")]
	public class CheckComponent : PureFunctionNode<bool, Component, Component>
	{
		public override bool Invoke(Component o1, Component o2)
		{
			return o1 == o2;
		}
	}
	
	[Category("Extensions")]
	public class InvertBool : PureFunctionNode<bool, bool>
	{
		public override bool Invoke(bool b)
		{
			return !b;
		}
	}

	[Category("Extensions")]
	public class GetFSMOwner : PureFunctionNode<FSMOwner, GameObject>
	{
		public override FSMOwner Invoke(GameObject o)
		{
			// Yields null when the object has no FSMOwner component.
			return o.GetComponent<FSMOwner>();
		}
	}
}
