/*
 * Groups Text and TextMeshProUGUI components under a scene or under this object by their current
 * font, keeping one entry per distinct font with the components that use it. An entry can put a
 * replacement font on its components or write back the stored original. On enable the component
 * registers with LocalizeManager and asks it to update fonts, and on disable it unregisters. Each
 * collection run clears the earlier groups before walking the hierarchy.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizeFont : MonoBehaviour
{
	[Serializable]
	public class TextDataDesc
	{
		/// <summary>
		/// The font the grouped components had when collected; SetDefault writes it back to them.
		/// </summary>
		public Font Key;
		public List<Text> Value;

		public void SetFont(Font f)
		{
			foreach (var text in Value)
			{
				if (text != null)
					text.font = f;
			}
		}

		public void SetDefault()
		{
			foreach (var text in Value)
			{
				if (text != null)
					text.font = Key;
			}
		}
	}

	[Serializable]
	public class TextMeshProDataDesc
	{
		public TMP_FontAsset Key;
		public List<TextMeshProUGUI> Value;

		public void SetFont(TMP_FontAsset f)
		{
			foreach (var text in Value)
			{
				if (text != null)
					text.font = f;
			}
		}

		public void SetDefault()
		{
			foreach (var text in Value)
			{
				if (text != null)
					text.font = Key;
			}
		}
	}

	public List<TextDataDesc> TextData = new List<TextDataDesc>();

	public List<TextMeshProDataDesc> TextMeshProData = new List<TextMeshProDataDesc>();

	[Button("Update Scene Fonts")]
	public void GetAllFonts()
	{
		TextData.Clear();
		TextMeshProData.Clear();
		// Walks every root object of the scene that holds this component, not just this object's
		// own hierarchy.
		foreach (var rootObject in gameObject.scene.GetRootGameObjects())
			GetAllChildTextComponents(rootObject.transform);
	}

	[Button("Update Root Object Fonts")]
	public void GetRootFonts()
	{
		TextData.Clear();
		TextMeshProData.Clear();
		GetAllChildTextComponents(transform);
	}

	#region MonoBehaviour

	private void OnEnable()
	{
		LocalizeManager.Instance.AddLocalizeFont(this);
		LocalizeManager.Instance.UpdateFonts(this);
	}

	private void OnDisable()
	{
		LocalizeManager.Instance.RemoveLocalizeFont(this);
	}

	#endregion

	/// <summary>
	/// Depth-first walk: each text component joins the group whose Key matches its font or starts a
	/// new one, so groups keep the order in which fonts are first met.
	/// </summary>
	private void GetAllChildTextComponents(Transform root)
	{
		var text = root.GetComponent<Text>();
		if (text != null)
		{
			var found = false;
			foreach (var data in TextData)
			{
				if (data.Key == text.font)
				{
					data.Value.Add(text);
					found = true;
					break;
				}
			}
			if (!found)
			{
				var data = new TextDataDesc
				{
					Key = text.font,
					Value = new List<Text>()
				};
				data.Value.Add(text);
				TextData.Add(data);
			}
		}
		var textMeshPro = root.GetComponent<TextMeshProUGUI>();
		if (textMeshPro != null)
		{
			var found = false;
			foreach (var data in TextMeshProData)
			{
				if (data.Key == textMeshPro.font)
				{
					data.Value.Add(textMeshPro);
					found = true;
					break;
				}
			}
			if (!found)
			{
				var data = new TextMeshProDataDesc
				{
					Key = textMeshPro.font,
					Value = new List<TextMeshProUGUI>()
				};
				data.Value.Add(textMeshPro);
				TextMeshProData.Add(data);
			}
		}
		for (var i = 0; i < root.childCount; i++)
			GetAllChildTextComponents(root.GetChild(i));
	}
}
