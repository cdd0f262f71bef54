using UnityEngine;

/// <summary>
/// A dialog that shows a condition's epilogue. Set hands it to a condition description.
/// </summary>
public class EpilogueAsDialog : ScriptableObject
{
    public static ConditionGroup.ConditionDescription Set(EpilogueAsDialog dialog, ConditionGroup.ConditionDescription description)
    {
        description.EpilogueDialog = dialog;
        return description;
    }
}
