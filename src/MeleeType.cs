/*
 * Kinds of melee attack motion, including a double-blade slash.
 */
using UnityEngine;

public enum MeleeType
{
    Slash,
    Princk,
    Hammer,
    Pan,
    SlashDouble
}
