/*
 * Another AITemplate enemy with no members or overrides of its own.
 */
using UnityEngine;

public class AICandy : AITemplate {
}
