using UnityEngine;

/// <summary>
/// A character's look, made of presets: each preset lists variant parts (clothes, hair) of which
/// one is worn. ApplyPreset wears one variant of the named preset, picked by the random generator,
/// and takes off every other part.
/// </summary>
public class CharacterCustomization : MonoBehaviour
{
    [System.Serializable]
    public class Preset
    {
        public string Name;
        public GameObject[] Variants = new GameObject[0];
    }

    public Preset[] Presets = new Preset[0];

    public void ApplyPreset(string presetName, System.Random random)
    {
        Preset chosen = System.Array.Find(Presets, p => p.Name == presetName);
        if (chosen == null)
        {
            return;
        }
        GameObject worn = chosen.Variants.Length > 0 ? chosen.Variants[random.Next(chosen.Variants.Length)] : null;
        foreach (Preset preset in Presets)
        {
            foreach (GameObject variant in preset.Variants)
            {
                variant.SetActive(variant == worn);
            }
        }
    }
}
