/*
 * Ages a burned settlement. Each time the distance-based manager enables it, the days since
 * CreationDay are compared with each stage's Day, the matching visual is shown, and the group is
 * destroyed once the last stage's day has passed. Registration with that manager and with the
 * static AllBurnedGroups list happens after a fresh start or after loading, and OnDestroy takes
 * the group off the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurnedWorldGroup : SavedBehaviour
{
	[System.Serializable]
	public class BurnStageDesc
	{
		public GameObject Visual;

		public int Day;
	}

	public static List<BurnedWorldGroup> AllBurnedGroups = new List<BurnedWorldGroup>();

	public int CreationDay;

	public BurnStageDesc[] BurnStages;

	public override void Start()
	{
		base.Start();
		// During a world-state load, Init is left to OnPostLoad instead.
		if (!WorldState.LoadingWorldState)
		{
			Init();
		}
	}

	private void Init()
	{
		DistanceBasedLogicManager.Instance.AddElement(this, 350f, 400f);
		AllBurnedGroups.Add(this);
	}

	public override void OnPostLoad(ResourceBasedBehaviour[] resourceBasedBehaviours)
	{
		base.OnPostLoad(resourceBasedBehaviours);
		Init();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		GameplayEvents.DayChanged.Subscribe(OnDayChanged, false);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		GameplayEvents.DayChanged.Unsubscribe(OnDayChanged);
	}

	public void DestroyGroup()
	{
		DistanceBasedLogicManager.Instance.RemoveElement(this);
		Object.Destroy(base.gameObject);
	}

	public void OnDestroy()
	{
		AllBurnedGroups.Remove(this);
	}

	public void OnDayChanged(GameplayEvents.DayChangedEvent e)
	{
	}

	public override void OnLodManagerEnable()
	{
		base.OnLodManagerEnable();
		CheckStage();
	}

	public void CheckStage(bool canDestroy = true)
	{
		int stage = 0;
		// Example: with stage Days 2, 5 and 9 and 6 days passed, 6 > 2 and 6 > 5 give stage 2, so
		// the third visual shows. After more than 9 days the group is destroyed.
		int daysPassed = TimeManager.Instance.CurrentDay - CreationDay;
		for (int i = 0; i < BurnStages.Length; i++)
		{
			if (daysPassed > BurnStages[i].Day)
			{
				stage = i + 1;
				if (i >= BurnStages.Length - 1 && canDestroy)
				{
					DestroyGroup();
					return;
				}
			}
		}
		// This happens when the last stage has passed but canDestroy is false. The last visual is
		// then kept.
		if (stage >= BurnStages.Length)
		{
			stage = BurnStages.Length - 1;
		}
		for (int j = 0; j < BurnStages.Length; j++)
		{
			BurnStages[j].Visual.SetActive(stage == j);
		}
		if (DetailRenderer.Instance != null)
		{
			DetailRenderer.Instance.UpdateDetails();
			DetailRenderer.Instance.CopyTexture(true);
		}
	}
}
