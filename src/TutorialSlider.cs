/*
 * Moves a strip of tutorial pages sideways, with page n at local x = -n, so pages 0 and 1 exist.
 * Slide sets a target page and an overshoot point; Update eases to the overshoot, then back to the
 * target, and isSliding stays true until it lands. Asking to go past either end plays a bounce
 * that returns to the same page.
 */
using UnityEngine;

public class TutorialSlider : MonoBehaviour
{
    public const int maxPage = 1;

    private enum SlideState { PageSliding, SlideEnd }
    private SlideState state;

    public int curPage = 0;
    private Vector3 endPagePosition;
    private int selectedStageButtonController;

    /// <summary>
    /// Overshoot size; it is doubled for the bounce at either end.
    /// </summary>
    private Vector3 deltaPosition = new Vector3(0.03f, 0, 0);
    private float moveSpeed = 3f;

    private bool inverseMove = false ;
    private Vector3 middlePosition;
    private float startTime;

    public bool isSliding { get { return state == SlideState.PageSliding; } }

    void OnEnable()
    {
        curPage = 0;
        state = SlideState.SlideEnd;
        transform.localPosition = Vector3.right * -curPage;
    }

    void Start()
    {
        state = SlideState.SlideEnd;
        curPage = 0;
        transform.localPosition = Vector3.right * -curPage;
    }

    void Update()
    {
        if (state == SlideState.PageSliding)
        {
            if (!inverseMove)
            {
                // Eases from the current position; with moveSpeed 3, t reaches 1 after a third of
                // a second.
                transform.localPosition = Vector3.Lerp(transform.localPosition, middlePosition, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));
                // Both legs finish when x is within 0.001 of their goal, then snap onto it
                // exactly.
                if (Mathf.Abs(transform.localPosition.x - middlePosition.x) < 0.001f)
                {
                    transform.localPosition = middlePosition;
                    inverseMove = true;
                    startTime = Time.realtimeSinceStartup;
                }
            }
            else
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, endPagePosition, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) * moveSpeed));

                if (Mathf.Abs(transform.localPosition.x - endPagePosition.x) < 0.001f)
                {
                    transform.localPosition = endPagePosition;
                    state = SlideState.SlideEnd;
                }
            }
        }
    }

    public void Slide(bool next)
    {
        // Example: from page 0, next gives curPage 1, target x = -1 and overshoot x = -1.03.
        if (next && curPage < maxPage)
        {
            curPage++;
            state = SlideState.PageSliding;
            endPagePosition = curPage * -Vector3.right;

            middlePosition = endPagePosition - deltaPosition;
            inverseMove = false;
            startTime = Time.realtimeSinceStartup;
        }
        else if (next)
        {
            state = SlideState.PageSliding;
            endPagePosition = curPage * -Vector3.right;

            middlePosition = endPagePosition - deltaPosition * 2;
            inverseMove = false;
            startTime = Time.realtimeSinceStartup;
        }
        else if (!next && curPage > 0)
        {
            curPage--;

            state = SlideState.PageSliding;
            endPagePosition = curPage * -Vector3.right;

            middlePosition = endPagePosition + deltaPosition;
            inverseMove = false;
            startTime = Time.realtimeSinceStartup;
        }
        else if (!next)
        {
            state = SlideState.PageSliding;
            endPagePosition = curPage * -Vector3.right;

            middlePosition = endPagePosition + deltaPosition * 2;
            inverseMove = false;
            startTime = Time.realtimeSinceStartup;
        }
    }
}
