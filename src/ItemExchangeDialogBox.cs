using UnityEngine.UI;

/// <summary>
/// The dialog that moves items between the player and a container. ActiveExchangeDialogs counts
/// the open ones; OverridedWeight replaces the container's weight limit in the weight text, which
/// is rebuilt on the next frame after SetWeightInformationDirty.
/// </summary>
public class ItemExchangeDialogBox : BaseDialogBox
{
    public static int ActiveExchangeDialogs;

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
