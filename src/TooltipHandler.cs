using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The one tooltip of the UI, created from a Resources prefab on first use. It shows a header and
/// a text, and can list items, one row cloned from ItemTemplate per item.
/// </summary>
public class TooltipHandler : MonoBehaviour
{
    private static TooltipHandler instance;

    public Text Header;
    public Text Description;
    public RectTransform ItemTemplate;

    private readonly List<RectTransform> itemRows = new List<RectTransform>();

    public static TooltipHandler ShowForHorseBond(string header, string description)
    {
        if (instance == null)
        {
            instance = (UnityEngine.Object.Instantiate(Resources.Load("UI/Tooltip")) as GameObject).GetComponent<TooltipHandler>();
        }
        Clear();
        instance.Header.text = header;
        instance.Description.text = description;
        instance.gameObject.SetActive(true);
        return instance;
    }

    /// <summary>
    /// Adds a row per item; the row's "Icon/Amount Text" shows the amount when showAmounts is set,
    /// and "Name Text" the item's name when showNames is set. fillRow then fills the row further.
    /// </summary>
    public void AddItemsToTooltip(IEnumerable<WorldGroup.ItemAmountDescription> items, bool showAmounts, bool showNames, Action<WorldGroup.ItemAmountDescription, RectTransform> fillRow)
    {
        foreach (WorldGroup.ItemAmountDescription item in items)
        {
            RectTransform row = Instantiate(ItemTemplate, ItemTemplate.parent);
            row.gameObject.SetActive(true);
            if (showAmounts)
            {
                row.Find("Icon/Amount Text").GetComponent<Text>().text = item.Amount.ToString();
            }
            if (showNames)
            {
                row.Find("Name Text").GetComponent<Text>().text = item.Item.name;
            }
            fillRow?.Invoke(item, row);
            itemRows.Add(row);
        }
    }

    public static void Hide()
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(false);
        }
    }

    /// <summary>Removes the item rows.</summary>
    public static void Clear()
    {
        if (instance == null)
        {
            return;
        }
        foreach (RectTransform row in instance.itemRows)
        {
            Destroy(row.gameObject);
        }
        instance.itemRows.Clear();
    }
}
