/*
 * Scales a character's body-part bones from named presets, each holding an XZ and a Y factor per
 * part. Awake links the parts into a parent chain. Each Apply divides its parent's stored factors
 * out of its own root bones, then gives the listed child bones the inverse of its own factors.
 * UpdateScales applies the parts with parents before children; during play it then derives the
 * foot grounding offsets from the lower-leg bones. ApplyPreset remembers the matched preset for
 * RestoreScale, and DisableScale applies the first preset flagged as default.
 */
using System;
using RootMotion.FinalIK;
using UnityEngine;
using Object = UnityEngine.Object;
#pragma warning disable 649

public class BoneScaleController : MonoBehaviour
{
  [Serializable]
  public class ScaleElement
  {
    /// <summary>
    /// Assigned only in Awake. While it is null, Apply treats the parent factor as 1.
    /// </summary>
    [NonSerialized]
    public ScaleElement Parent;

    public Transform[] Roots;
    public Transform[] Childs;
    public float ScaleXZ = 1f;
    public float ScaleY = 1f;

    public bool UseInverseChildScale = true;

    public void Apply(float newScaleXZ, float newScaleY)
    {
      // Reads the parent's factors as stored when this runs, so the parent must be applied first.
      // For example, a parent ScaleY of 2 and a new ScaleY of 1.5 give a root local Y of 0.75 and
      // a child local Y of about 0.667.
      var parentLossyScale = Vector3.one;
      if (Parent != null)
      {
        parentLossyScale = new Vector3(1f / Parent.ScaleXZ, 1f / Parent.ScaleY, 1f / Parent.ScaleXZ);
      }

      // Stored before the bones are touched because child elements read these values as their
      // parent factors.
      ScaleXZ = newScaleXZ;
      ScaleY = newScaleY;
      // correct lossy scale
      foreach (var root in Roots)
      {
        root.localScale = new Vector3(ScaleXZ * parentLossyScale.x, ScaleY * parentLossyScale.y, ScaleXZ * parentLossyScale.x);
      }

      // When this is false, the Childs array is left untouched.
      if (UseInverseChildScale)
      {
        // if not we assume child preserves lossy scale
        var inverse = new Vector3(1f / ScaleXZ, 1f / ScaleY, 1f / ScaleXZ);
        foreach (var child in Childs)
        {
          child.localScale = inverse;
        }
      }
    }
  }

  [Serializable]
  public class ScalePreset
  {
    public string Name;

    [HideInInspector]
    public Vector2 Root = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 Hips = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 Spine = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 Chest = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 Neck = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 Head = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 Shoulders = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 Hands = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 LowerHands = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 UpperLegs = new Vector2(1, 1);
    [HideInInspector]
    public Vector2 LowerLegs = new Vector2(1, 1);

    public bool IsDefault;

    public ScalePreset Clone()
    {
      // The Vector2 fields are structs, so the clone gets its own copies of them.
      return (ScalePreset)this.MemberwiseClone();
    }
  }

  public ScalePreset[] Presets;

  public ScaleElement Root;
  public ScaleElement Hips;
  public ScaleElement Spine;
  public ScaleElement Chest;
  public ScaleElement Neck;
  public ScaleElement Head;

  public ScaleElement Shoulders;
  public ScaleElement Hands;
  public ScaleElement LowerHands;
  public ScaleElement UpperLegs;
  public ScaleElement LowerLegs;

  public CharacterPlacement CharacterPlacement;
  public GrounderBipedIK GrounderBipedIK;

  public ScalePreset FindPreset(string name)
  {
    foreach (var preset in Presets)
    {
      // Matching ignores case, and the first match wins when names repeat.
      if (String.Equals(preset.Name, name, StringComparison.OrdinalIgnoreCase))
      {
        return preset;
      }
    }
    return null;
  }

  /// <summary>
  /// Stays null until ApplyPreset finds a name, so RestoreScale does nothing before then.
  /// </summary>
  private ScalePreset currentPreset;

  /// <summary>
  /// Root and Hips get no parent, so they scale against a unit parent.
  /// </summary>
  private void Awake()
  {
    Spine.Parent = Hips;
    Chest.Parent = Spine;
    Neck.Parent = Chest;
    Head.Parent = Neck;

    Shoulders.Parent = Chest;
    Hands.Parent = Shoulders;
    LowerHands.Parent = Hands;

    UpperLegs.Parent = Hips;
    LowerLegs.Parent = UpperLegs;
  }

  public void RestoreScale()
  {
    UpdateScales(currentPreset);
  }

  public void DisableScale()
  {
    // Only the first default preset is applied. If no preset is flagged, scales stay as they are.
    foreach (var preset in Presets)
    {
      if (preset.IsDefault)
      {
        UpdateScales(preset);
        return;
      }
    }
  }

  public void ApplyPreset(string presetName)
  {
    // Cleared first, so an unknown name makes later RestoreScale calls do nothing.
    currentPreset = null;
    var preset = FindPreset(presetName);

    if (preset != null)
    {
      currentPreset = preset;
      UpdateScales(preset);
    }
  }

  public void UpdateScales(ScalePreset preset)
  {
    if (preset == null)
    {
      return;
    }

    // The order must keep each parent ahead of its children, because Apply reads the parent's
    // factors.
    Root.Apply(preset.Root.x, preset.Root.y);
    Hips.Apply(preset.Hips.x, preset.Hips.y);
    Spine.Apply(preset.Spine.x, preset.Spine.y);
    Chest.Apply(preset.Chest.x, preset.Chest.y);
    Neck.Apply(preset.Neck.x, preset.Neck.y);
    Head.Apply(preset.Head.x, preset.Head.y);
    Shoulders.Apply(preset.Shoulders.x, preset.Shoulders.y);
    Hands.Apply(preset.Hands.x, preset.Hands.y);
    LowerHands.Apply(preset.LowerHands.x, preset.LowerHands.y);
    UpperLegs.Apply(preset.UpperLegs.x, preset.UpperLegs.y);
    LowerLegs.Apply(preset.LowerLegs.x, preset.LowerLegs.y);

    // recalculate grounder
    if (Application.isPlaying && CharacterPlacement != null && GrounderBipedIK != null && LowerLegs.Childs.Length > 0 && LowerLegs.Roots.Length > 0)
    {
      // Uses only the first lower-leg root and child. For example, local Y values of 0.8 and 1.25
      // give 0.05 × 0.8 × 1.25 = 0.05.
      CharacterPlacement.BoneOffset = 0.05f * LowerLegs.Roots[0].localScale.y * LowerLegs.Childs[0].localScale.y;
      GrounderBipedIK.solver.heightOffset = -CharacterPlacement.BoneOffset;
    }
  }
}
