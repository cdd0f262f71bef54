using System;

/// <summary>
/// An item that changes status values of the one who uses it, such as food or medicine.
/// </summary>
public class StatusChangeItem : ItemBase
{
    [Serializable]
    public class StatusModifier
    {
        public string Status;
        public float Amount;
    }

    public StatusModifier[] Modifiers = new StatusModifier[0];

    /// <summary>Whether a modifier changes the status, raising it when positive is set, else lowering it.</summary>
    public bool HasModifierFor(string status, bool positive)
    {
        foreach (StatusModifier modifier in Modifiers)
        {
            if (modifier.Status == status && (positive ? modifier.Amount > 0f : modifier.Amount < 0f))
            {
                return true;
            }
        }
        return false;
    }
}
