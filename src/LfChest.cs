/*
 * Holds the lost-and-found items of a level and raises OnItemListChanged so listeners can redraw.
 * Adding does not raise the event, so a batch of adds is followed by one InvokeChangeList call.
 * Removing raises it at once. GetItemList returns the live list itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LfChest
{
    // --------------------------------------------------------- PRIVATE FIELDS

    private List<LfObjects> itemList;

    // --------------------------------------------------------- PUBLIC FIELDS
    public event EventHandler OnItemListChanged;

    // ------------------------------------------------------------- CONSTRUCT

    public LfChest()
    {
        itemList = new List<LfObjects>();
        OnItemListChanged = null;
    }

    /// <summary>
    ///  METHOD LIST
    ///     AddLFObjects
    ///     RemoveItem
    ///     GetItemList
    ///     InvokeChangeList
    /// </summary>

    // --------------------------------------------------------- PUBLIC METHODS

    public void AddLFObjects(LfObjects item)
    {
        itemList.Add(item);
    }

    public void RemoveItem(LfObjects item)
    {
        itemList.Remove(item);
        OnItemListChanged?.Invoke(this, EventArgs.Empty);
    }

    public List<LfObjects> GetItemList()
    {
        return itemList;
    }


    public void InvokeChangeList()
    {
        OnItemListChanged?.Invoke(this, EventArgs.Empty);
    }
}
