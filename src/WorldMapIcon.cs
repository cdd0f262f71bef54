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
		Vector3 forward = cachedTransform.forward;
		Vector3 scale = cachedTransform.localScale;
		Vector3 position = cachedTransform.position;
		if (ForceOrientation == EOrientationMode.NoRotation)
		{
			forward = -Vector3.forward;
		}
		else if (ForceOrientation == EOrientationMode.XZ)
		{
			forward = cachedTransform.forward.ToPlaneXZ();
		}
		if (MaintainScreenSize)
		{
			// The scale grows with the camera's orthographic size, so the icon keeps a constant
			// screen size. With the default ScreenSize of 32, an orthographic size of 0.05 gives
			// 1.6, and a size of 1 gives 32, which is clamped to MaxScale 3.
			float iconScale = WorldMap.Instance.TargetCamera.orthographicSize * ScreenSize;
			iconScale = Mathf.Clamp(iconScale, 0f, MaxScale);
			scale = (Vector3.one * iconScale).ToPlaneXZ();
			if (regionVisualMeshRenderer != null && RegionSize > 0.01f)
			{
				// This is the inverse of the icon's scale. For example, RegionSize 6 with a scale
				// of 2 gives a local X and Z of 3.
				float regionScale = 1f / iconScale * RegionSize;
				Vector3 regionLocalScale = new Vector3(regionScale, 1f, regionScale);
				// Writes happen only when the squared difference exceeds 0.01, so tiny changes
				// leave the transform untouched.
				if ((RegionVisual.localScale - regionLocalScale).sqrMagnitude > 0.01f)
				{
					RegionVisual.localScale = regionLocalScale;
				}
				regionVisualMeshRenderer.sharedMaterial = RegionMaterial;
			}
			bool visible = AlwaysVisible || GameplayExtensions.MapCheatMode();
			if (!visible && ((IsVisibleSource != null) ? IsVisibleSource.IsVisibleOnMap() : PlayerActions.Instance.IsVisibleOnMap(cachedTransform.position, null, null)))
			{
				visible = true;
			}
			Vector3 anchor = cachedTransform.position;
			if (MaintainParentPosition)
			{
				anchor = cachedTransform.parent.position;
			}
			// The icon sits at a fixed height of 16 plus ExtraHeight above its XZ position.
			position = anchor.ToPlaneXZ() + Vector3.up * (16f + ExtraHeight);
			if (iconRenderer.enabled != visible)
			{
				iconRenderer.enabled = visible;
			}
			if (visible && WorldGroupReference != null)
			{
				NameLabel.text = WorldGroupReference.name.ToUpper();
				CountLabel.text = WorldGroupReference.Units + "/" + WorldGroupReference.SettlementSetupOverride.Limitations.PreferredUnits.Max;
			}
		}
		if ((cachedTransform.forward - forward).sqrMagnitude > 0.01f)
		{
			cachedTransform.forward = forward;
		}
		// ExtraScale is added equally on every axis.
		scale += Vector3.one * ExtraScale;
		if ((cachedTransform.localScale - scale).sqrMagnitude > 0.01f)
		{
			cachedTransform.localScale = scale;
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
