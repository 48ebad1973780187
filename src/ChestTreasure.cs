/*
 * Possible contents of a treasure chest, including a None value.
 */
using UnityEngine;

public enum ChestTreasure
{
    Bullets, Health, Gold, Super, GoldenSnail, Jewel, None
}
