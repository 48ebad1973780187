/*
 * A tutorial stage. StartTutorial shows the text and slides the board toward a fixed local
 * position; on arrival the arrow appears and control passes to OperationTutorial and to
 * PlayerController's attack tutorial. Init must run first to fetch the OperationTutorial and hide
 * the UI.
 */
using UnityEngine;

public class AttackTutorial : MonoBehaviour
{
	public GUITexture attackArrow;
	public GUIText attackText;
	public Transform boardTr;
	public PlayerController pc;
	
	private OperationTutorial operationTutorial;
	
	public void Init()
    {
		attackText.enabled = false;
		attackArrow.enabled = false;
		operationTutorial = GetComponent<OperationTutorial>();
	}
	
	private Vector3 endPos = new Vector3(-0.3f,0,0);
	private bool enterMove = false;
	private float startTime = 0;
	private float moveSpeed = 2;
	
	void Update ()
    {
		if (enterMove)
        {
			// The lerp factor grows with time since the start and reaches 1 after 0.5 s at
			// moveSpeed 2, so the board lands exactly on endPos by then.
			boardTr.localPosition = Vector3.Lerp(boardTr.localPosition,endPos,Mathf.Clamp01((Time.time - startTime) * moveSpeed));

			if (boardTr.localPosition.x - endPos.x < 0.005f)
            {
				enterMove = false;
				boardTr.localPosition = endPos;
				attackArrow.enabled = true;
				operationTutorial.OnAttackTutorialShowOver();
				pc.StartAttackTutorial(operationTutorial);

			}
		}
	}
	
	public void StartTutorial()
    {
		enterMove = true;
		startTime = Time.time;
		attackText.enabled = true;
		// Re-enables the component so Update runs again after StopTutorial switched it off.
		this.enabled = true;
	}
	
	public void StopTutorial()
    {
		this.enabled = false;
		attackArrow.enabled = false;
		attackText.enabled = false;
	}
}
