using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialog that moves items between the player and a container. Each side's items are listed as
/// rows cloned from ItemTemplate and named after the item: pressing a row of the other side takes it,
/// pressing one of the player's puts it there. ActiveExchangeDialogs counts the open ones;
/// OverridedWeight is the other side's weight limit, shown in the weight text with its weight, which
/// is rebuilt on the next frame after SetWeightInformationDirty.
/// </summary>
public class ItemExchangeDialogBox : BaseDialogBox
{
    public static int ActiveExchangeDialogs;

    /// <summary>The items on the other side of the exchange (a container, a body, a bag), and its title.</summary>
    public List<WorldGroup.ItemAmountDescription> OtherItems;

    public string Title;

    /// <summary>The row of an item (a button with a text), and where the other side's and the player's rows go.</summary>
    public Button ItemTemplate;

    public Transform OtherItemsRoot;

    public Transform PlayerItemsRoot;

    private readonly List<Button> rows = new List<Button>();

    public static ItemExchangeDialogBox Show(List<WorldGroup.ItemAmountDescription> otherItems, string title, float weightLimit = 0f)
    {
        ItemExchangeDialogBox dialog = (Instantiate(Resources.Load("UI/Item Exchange Dialog")) as GameObject).GetComponent<ItemExchangeDialogBox>();
        dialog.OtherItems = otherItems;
        dialog.Title = title;
        dialog.OverridedWeight = weightLimit;
        dialog.UpdateRows();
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

    /// <summary>Takes the row: its items are carried by the player (a copy, so the other side's object stays as it is).</summary>
    private void Take(WorldGroup.ItemAmountDescription row)
    {
        Entity player = PlayerActions.Instance.entity;
        OtherItems.Remove(row);
        player.GiveItem(row.Item, row.Amount);
        if (row.Item.transform.parent == player.cachedTransform)
        {
            // An item the player put here earlier: the carried copy replaces it.
            Destroy(row.Item.gameObject);
        }
        UpdateRows();
    }

    /// <summary>Puts the player's row on the other side, into its row of that kind, unless that goes past the weight limit.</summary>
    private void Put(WorldGroup.ItemAmountDescription row)
    {
        if (OverridedWeight > 0f && WorldGroup.ItemAmountDescription.Weight(OtherItems) + row.Item.Weight * row.Amount > OverridedWeight)
        {
            return;
        }
        PlayerActions.Instance.entity.Items.Remove(row);
        WorldGroup.ItemAmountDescription same = OtherItems.Find(i => i.Item.IsKindOf(row.Item));
        if (same != null)
        {
            same.Amount += row.Amount;
            Destroy(row.Item.gameObject);
        }
        else
        {
            OtherItems.Add(row);
        }
        UpdateRows();
    }

    private void UpdateRows()
    {
        foreach (Button row in rows)
        {
            Destroy(row.gameObject);
        }
        rows.Clear();
        AddRows(OtherItems, OtherItemsRoot, Take);
        AddRows(PlayerActions.Instance.entity.Items, PlayerItemsRoot, Put);
        SetWeightInformationDirty();
    }

    private void AddRows(List<WorldGroup.ItemAmountDescription> items, Transform root, System.Action<WorldGroup.ItemAmountDescription> move)
    {
        foreach (WorldGroup.ItemAmountDescription item in items)
        {
            Button row = Instantiate(ItemTemplate, root);
            row.name = item.Item.name;
            row.gameObject.SetActive(true);
            row.GetComponentInChildren<Text>().text = item.Item.GetDescription(true, null) + " x" + item.Amount;
            row.onClick.AddListener(() => move(item));
            rows.Add(row);
        }
    }

    private void Update()
    {
        if (weightInformationDirty)
        {
            weightInformationDirty = false;
            WeightText.text = WorldGroup.ItemAmountDescription.Weight(OtherItems).ToString("0") + (OverridedWeight > 0f ? "/" + OverridedWeight.ToString("0") : string.Empty);
        }
    }
}
