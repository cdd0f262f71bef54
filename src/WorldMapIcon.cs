/*
 * Keeps every enabled map icon in a shared static list and, on each UpdateWithMap call, sets its
 * facing, scale, height, visibility, labels and hover tint. Awake caches the transform, the child
 * renderer and the shader property id that UpdateWithMap relies on. Start finds a visibility
 * source unless one is already set. Hover and ExtraScale are read once per update and then reset,
 * so callers must set them again before every call.
 */
using System.Collections.Generic;
using static EditorExtensions;
using TMPro;
using UnityEngine;

public class WorldMapIcon : MonoBehaviour
{
	public enum EOrientationMode
	{
		NoRotation,
		XZ,
		Free
	}

	/// <summary>
	/// Holds only enabled icons: OnEnable adds each one and OnDisable removes it.
	/// </summary>
	public static List<WorldMapIcon> AllIcons = new List<WorldMapIcon>();

	public WorldGroup WorldGroupReference;

	public TextMeshPro NameLabel;

	public TextMeshPro CountLabel;

	public bool MaintainScreenSize;

	public float ScreenSize = 32f;

	public float MaxScale = 3f;

	public float ExtraHeight;

	public float ExtraScale;

	public bool Hover;

	public bool AlwaysVisible;

	public bool MaintainParentPosition;

	public Transform RegionVisual;

	private MeshRenderer regionVisualMeshRenderer;

	[System.NonSerialized]
	public IVisibleOnMapSource IsVisibleSource;

	private const bool RegionVisualEnabled = false;

	[ReadOnly]
	public Material RegionMaterial;

	[ReadOnly]
	public float RegionSize;

	private int ColorMultiplierPropertyId = -1;

	private MaterialPropertyBlock propertyBlock;

	public EOrientationMode ForceOrientation;

	[System.NonSerialized]
	public Transform cachedTransform;

	[System.NonSerialized]
	public MeshRenderer iconRenderer;

	private void Awake()
	{
		propertyBlock = new MaterialPropertyBlock();
		ColorMultiplierPropertyId = Shader.PropertyToID("_ColorMultiplier");
		cachedTransform = base.transform;
		iconRenderer = cachedTransform.GetComponentInChildren<MeshRenderer>();
	}

	private void OnEnable()
	{
		AllIcons.Add(this);
		if (RegionVisual != null)
		{
			regionVisualMeshRenderer = RegionVisual.GetComponentInChildren<MeshRenderer>();
			// The integer overload of Random.Range excludes its upper bound, so the yaw is a whole
			// degree from -90 to 89.
			RegionVisual.rotation = Quaternion.Euler(0f, Random.Range(-90, 90), 0f);
			regionVisualMeshRenderer.enabled = false;
		}
	}

	private void Start()
	{
		// If no parent source is found, UpdateWithMap falls back to asking PlayerActions about the
		// icon's position.
		if (!AlwaysVisible && IsVisibleSource == null)
		{
			IsVisibleSource = GetComponentInParent<IVisibleOnMapSource>();
		}
	}

	private void OnDisable()
	{
		AllIcons.Remove(this);
	}

	public virtual void UpdateWithMap()
	{
		Vector3 vector = cachedTransform.forward;
		Vector3 vector2 = cachedTransform.localScale;
		Vector3 position = cachedTransform.position;
		if (ForceOrientation == EOrientationMode.NoRotation)
		{
			vector = -Vector3.forward;
		}
		else if (ForceOrientation == EOrientationMode.XZ)
		{
			vector = cachedTransform.forward.ToPlaneXZ();
		}
		if (MaintainScreenSize)
		{
			// The scale grows with the camera's orthographic size, so the icon keeps a constant
			// screen size. With the default ScreenSize of 32, an orthographic size of 0.05 gives
			// 1.6, and a size of 1 gives 32, which is clamped to MaxScale 3.
			float num = WorldMap.Instance.TargetCamera.orthographicSize * ScreenSize;
			num = Mathf.Clamp(num, 0f, MaxScale);
			vector2 = (Vector3.one * num).ToPlaneXZ();
			if (regionVisualMeshRenderer != null && RegionSize > 0.01f)
			{
				// This is the inverse of the icon's scale. For example, RegionSize 6 with a scale
				// of 2 gives a local X and Z of 3.
				float num2 = 1f / num * RegionSize;
				Vector3 b = new Vector3(num2, 1f, num2);
				Vector3 vector3 = RegionVisual.localScale - b;
				// Writes happen only when the squared difference exceeds 0.01, so tiny changes
				// leave the transform untouched.
				if (vector3.sqrMagnitude > 0.01f)
				{
					RegionVisual.localScale = b;
				}
				regionVisualMeshRenderer.sharedMaterial = RegionMaterial;
			}
			bool flag = AlwaysVisible || GameplayExtensions.MapCheatMode();
			if (!flag && ((IsVisibleSource != null) ? IsVisibleSource.IsVisibleOnMap() : PlayerActions.Instance.IsVisibleOnMap(cachedTransform.position, null, null)))
			{
				flag = true;
			}
			Vector3 vector4 = cachedTransform.position;
			if (MaintainParentPosition)
			{
				vector4 = cachedTransform.parent.position;
			}
			// The icon sits at a fixed height of 16 plus ExtraHeight above its XZ position.
			position = vector4.ToPlaneXZ() + Vector3.up * (16f + ExtraHeight);
			if (iconRenderer.enabled != flag)
			{
				iconRenderer.enabled = flag;
			}
			if (flag && WorldGroupReference != null)
			{
				NameLabel.text = WorldGroupReference.name.ToUpper();
				CountLabel.text = WorldGroupReference.Units + "/" + WorldGroupReference.SettlementSetupOverride.Limitations.PreferredUnits.Max;
			}
		}
		Vector3 vector5 = cachedTransform.forward - vector;
		if (vector5.sqrMagnitude > 0.01f)
		{
			cachedTransform.forward = vector;
		}
		// ExtraScale is added equally on every axis.
		vector2 += Vector3.one * ExtraScale;
		Vector3 vector6 = cachedTransform.localScale - vector2;
		if (vector6.sqrMagnitude > 0.01f)
		{
			cachedTransform.localScale = vector2;
		}
		if ((cachedTransform.position - position).sqrMagnitude > 0.01f)
		{
			cachedTransform.position = position;
		}
		if (Hover)
		{
			iconRenderer.GetPropertyBlock(propertyBlock);
			// The hover multiplier is 3 and the normal one is 1. Using a property block keeps the
			// shared material unmodified.
			propertyBlock.SetInt(ColorMultiplierPropertyId, 3);
			iconRenderer.SetPropertyBlock(propertyBlock);
		}
		else
		{
			iconRenderer.GetPropertyBlock(propertyBlock);
			propertyBlock.SetInt(ColorMultiplierPropertyId, 1);
			iconRenderer.SetPropertyBlock(propertyBlock);
		}
		// Both values are reset here, so a hover or an extra scale lasts only one update.
		Hover = false;
		ExtraScale = 0f;
	}
}
