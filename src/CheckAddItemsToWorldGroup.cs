/// <summary>
/// Makes sure a world group carries the items an objective asks for: what its people lack of each
/// is given to its first unit. A group with no people is left as it is.
/// </summary>
public static class CheckAddItemsToWorldGroup
{
    public static void CheckAddItemsToGroup(WorldGroup group, CollectItems.ItemToCollect[] itemsToCollect)
    {
        if (group.Units.Units.Count == 0)
        {
            return;
        }
        foreach (CollectItems.ItemToCollect itemToCollect in itemsToCollect)
        {
            int carried = 0;
            foreach (Entity unit in group.Units.Units)
            {
                carried += unit.CountItems(itemToCollect.Item);
            }
            if (carried < itemToCollect.Amount)
            {
                group.Units.Units[0].GiveItem(itemToCollect.Item, itemToCollect.Amount - carried);
            }
        }
    }
}
