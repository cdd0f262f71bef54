/*
 * Serves horse paint entries set in the Inspector through a static accessor that loads the prefab
 * once and caches its component.
 */
using UnityEngine;

public class HorsePaintsDB : MonoBehaviour {
	private static HorsePaintsDB instance;

	public static HorsePaintsDB Instance {
		get {
			if (instance == null) {
				// The component comes from the prefab asset itself; nothing is instantiated into
				// the scene.
				GameObject go = Resources.Load<GameObject>("Prefabs/Horse Paints DB");
				instance = go.GetComponent<HorsePaintsDB>();
			}
			return instance;
		}
	}

	[System.Serializable]
	public class HorsePaint {
		public Sprite Icon;
		public Material[] Skin;
	}

	public HorsePaint[] HorseHairPaints;
	public HorsePaint[] HorseSaddlePaints;
	public HorsePaint[] HorseBodyPaints;

	[System.Serializable]
	public class HorseColorPaintDesc {
		public Sprite Icon;
		public Texture NormalMap;
		public Texture Sample;
	}
	public HorseColorPaintDesc[] HorseColorPaint;
}
