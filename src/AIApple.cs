/*
 * A plain AITemplate enemy; it adds no fields or overrides of its own.
 */
using UnityEngine;

public class AIApple : AITemplate {
}
