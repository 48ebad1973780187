/*
 * An AITemplate enemy that adds no fields or overrides.
 */
using UnityEngine;

public class AIPimiento : AITemplate {
}
