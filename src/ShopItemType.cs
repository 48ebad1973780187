/*
 * Kinds of shop item and the lock or equip state each can be in.
 */
using UnityEngine;

public enum ShopItemType
{
    Character, Gun, Melee
}

public enum ShopItemState
{
    Lock, Equip, Unequip
}
