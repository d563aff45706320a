using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Input source that is fed from outside. Only button 0 is reported, and touch is reported as
/// unsupported.
/// </summary>
public class ExternInput : BaseInput
{
	private Vector2 _mousePosition = Vector2.zero;
	private bool buttonDown = false;
	private bool buttonWentDown = false;
	private bool buttonWentUp = false;

    public override Vector2 compositionCursorPos
	{
		get { return _mousePosition;}
		set { _mousePosition = value;}
	}

    public override Vector2 mousePosition
    {
        get
        {
			return _mousePosition;
        }
    }

    public override bool mousePresent
    {
        get { return true; }
    }

    public override bool GetMouseButton(int button)
    {
        if (button == 0)
        {
            return buttonDown;
        }
        return false;
    }

	public override bool GetMouseButtonDown (int button)
	{
		if (button == 0)
		{
			return buttonWentDown;
		}
		return false;
	}

	public override bool GetMouseButtonUp (int button)
	{
		if (button == 0)
		{
			return buttonWentUp;
		}
		return false;
	}

    /// <summary>
    /// Process all 'External' Events.
    /// </summary>
    public void Process ()
	{
		buttonWentDown = false;
		buttonWentUp = false;
	}

	public void SetMousePosition(Vector2 newPosition)
	{
		_mousePosition = newPosition;
	}

	/// <summary>
	/// Edges are set only on a real change, so repeated calls with the same value do not retrigger
	/// the down or up edge. A down edge not yet cleared by Process stays when the button goes up again.
	/// </summary>
	public void SetButtonDown(bool down)
	{
		if (buttonDown ^ down)
		{
			buttonWentUp = !down;
			buttonWentDown = buttonWentDown || down;
			buttonDown = down;
		}
	}

	public override bool touchSupported
	{
		get { return false; }
	}
}
