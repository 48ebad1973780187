/*
 * Plays the "show" clip of the legacy Animation component on this object whenever Play is called.
 */
using UnityEngine;

public class ItemAnimationController : MonoBehaviour
{
    private static string animationName = "show";

    public void Play()
    {
        base.animation.Play(ItemAnimationController.animationName);
    }
}
