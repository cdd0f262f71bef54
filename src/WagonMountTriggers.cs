/*
 * Tags an object with a wagon mounting side and caches its transform in Awake.
 */
using System;
using UnityEngine;

public class WagonMountTriggers : MonoBehaviour
{
	public WagonMountTriggers.EMountSide MountSide;

	/// <summary>
	/// Not serialized, so it stays null until Awake runs.
	/// </summary>
	[NonSerialized]
	public Transform cachedTransform;

	private void Awake()
	{
		this.cachedTransform = base.transform;
	}

	public enum EMountSide
	{
		Right,
		Left
	}
}
