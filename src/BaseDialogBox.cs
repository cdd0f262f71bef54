using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of the game's dialog boxes. An enabled box is on the AllDialogs stack (the newest last);
/// Close hides and destroys it, which takes it off the stack at once.
/// </summary>
public class BaseDialogBox : MonoBehaviour
{
    public static List<BaseDialogBox> AllDialogs = new List<BaseDialogBox>();

    /// <summary>Drops the entries whose box has been destroyed.</summary>
    public static void RemoveAllEmptyDialogs()
    {
        AllDialogs.RemoveAll(dialog => dialog == null);
    }

    protected virtual void OnEnable()
    {
        AllDialogs.Add(this);
    }

    protected virtual void OnDisable()
    {
        AllDialogs.Remove(this);
    }

    public virtual bool CanBeAutoClosed()
    {
        return true;
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
