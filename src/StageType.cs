/*
 * Names each kind of stage as one enum value.
 */
using UnityEngine;

public enum StageType
{
    /// <summary>
    /// Default numbering runs from defense as 0 to none as 8.
    /// </summary>
    defense, survive, timing, convoy, collection, boss, endless1, endless2, none
}
