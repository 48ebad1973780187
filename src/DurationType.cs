/*
 * Three categories, Gun, Melee and NPC, used to tag durations.
 */
using UnityEngine;

public enum DurationType
{
    Gun, Melee, NPC
}
