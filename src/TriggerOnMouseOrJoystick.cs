/*
 * Turns attack input into start and stop calls on the PlayerController of the same object. On
 * Android the input is the second Joystick's tap count, and elsewhere it is the left mouse button.
 * _state records whether an attack is in progress, so each press yields one OnStartAttack and each
 * release one OnStopAttack.
 */
using UnityEngine;

public class TriggerOnMouseOrJoystick : MonoBehaviour {

    PlayerController pc;

    bool _state = false;

    /// <summary>
    /// Static, so every instance shares the array found by the latest Awake on Android; off Android
    /// it is never filled.
    /// </summary>
    static Joystick[] joysticks;

    // Use this for initialization
    void Awake()
    {

        if (Application.platform == RuntimePlatform.Android)
        {
            joysticks = FindObjectsOfType(typeof(Joystick)) as Joystick[];
        }

        pc = GetComponent<PlayerController>();
    }
	
	// Update is called once per frame
	void Update () {
        // While the player is dead no input is read, and _state keeps its value.
        if(pc.isDead)
        {
            return;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            if (!_state )
            {
                if (joysticks[1].enabled && joysticks[1].tapCount > 0)
                {
                    pc.OnStartAttack();
                    _state = true;
                }
            }
            else
            {
                if (joysticks[1].enabled && joysticks[1].tapCount <= 0)
                {
                    pc.OnStopAttack();
                    _state = false;
                }
            }
        }
        else
        {
            if (!_state && Input.GetMouseButtonDown(0))
            {
                pc.OnStartAttack();
                _state = true;
            }
            else if (_state && Input.GetMouseButtonUp(0))
            {
                pc.OnStopAttack();
                _state = false;
            }
        }
	}

    /// <summary>
    /// Starts an attack if the input is still held; it never calls OnStopAttack.
    /// </summary>
    public void ResetTrigger()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (joysticks[1].enabled && joysticks[1].tapCount > 0)
            {
                pc.OnStartAttack();
                _state = true;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            pc.OnStartAttack();
            _state = true;
        }
    }

    public bool state
    {
        set { _state = value; }
    }
}
