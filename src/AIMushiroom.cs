/*
 * Uses AITemplate's behaviour as it is, adding no members.
 */
using UnityEngine;

public class AIMushiroom : AITemplate {
}
