/*
 * Contract for bonus effects, updated each call with a value and a win flag.
 */
using UnityEngine;

public interface BonusInterface
{
    // is finish
    bool Update(float bonusValue, bool isWin);
}
