using UnityEngine.UI;

/// <summary>
/// The dialog that moves items between the player and a container. ActiveExchangeDialogs counts
/// the open ones; OverridedWeight replaces the container's weight limit in the weight text, which
/// is rebuilt on the next frame after SetWeightInformationDirty.
/// </summary>
public class ItemExchangeDialogBox : BaseDialogBox
{
    public static int ActiveExchangeDialogs;

    /// <summary>The items on the other side of the exchange (a container, a body, a bag), and its title.</summary>
    public System.Collections.Generic.List<WorldGroup.ItemAmountDescription> OtherItems;

    public string Title;

    public static ItemExchangeDialogBox Show(System.Collections.Generic.List<WorldGroup.ItemAmountDescription> otherItems, string title)
    {
        ItemExchangeDialogBox dialog = (Instantiate(UnityEngine.Resources.Load("UI/Item Exchange Dialog")) as UnityEngine.GameObject).GetComponent<ItemExchangeDialogBox>();
        dialog.OtherItems = otherItems;
        dialog.Title = title;
        return dialog;
    }

    public Text WeightText;

    public float OverridedWeight;

    private bool weightInformationDirty;

    protected override void OnEnable()
    {
        base.OnEnable();
        ActiveExchangeDialogs++;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ActiveExchangeDialogs--;
    }

    public void SetWeightInformationDirty()
    {
        weightInformationDirty = true;
    }

    private void Update()
    {
        if (weightInformationDirty)
        {
            weightInformationDirty = false;
            WeightText.text = OverridedWeight.ToString("0");
        }
    }
}
