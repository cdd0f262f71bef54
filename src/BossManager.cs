/*
 * Gives a lazily resolved singleton, taken from the "Prefabs/Boss Manager" resource and parented
 * under the dynamic objects root, plus serializable boss entries that hold a spawn day, an alive
 * flag and a BossDefinition prefab reference.
 */
using System;
using BNG;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;


public class BossManager : SavedBehaviour
{
	private static BossManager instance;

	public static BossManager Instance
	{
		get
		{
			if (instance == null)
			{
				var prefab = Resources.Load<GameObject>("Prefabs/Boss Manager");
				instance = Instantiate(prefab).GetComponent<BossManager>();
				instance.transform.SetParent(DynamicObjectsRoot.Instance.Transform);
			}
            return instance;
		}
	}

	[Serializable]
	public class BossDescription
	{
		public int SpawnDay;
		public bool IsAlive;

		[Serializable]
		public class SettingsDescription
		{
			public BossDefinition Prefab;
            
			[HideInInspector]
			public int kJsonIgnore = -1;
		}
	}
}
