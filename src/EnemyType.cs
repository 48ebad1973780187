/*
 * Identifies each enemy variety by the food it represents.
 */
using UnityEngine;

public enum EnemyType
{
    candy1,
    candy2,
    candy3,
    candy4,
    sushi,
    apple,
    mushroom,
    pimiento,
    broccoli,
    banana,
    maize,
    aubergine,
    ananas,
    hamburger
}
