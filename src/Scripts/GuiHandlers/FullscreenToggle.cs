/*
 * Drives a fullscreen button: clicks, and the Escape key but only while fullscreen, call
 * DisplayManager.ToggleFullscreen, and the manager's OnFullscreenFlip event, subscribed in Start,
 * updates the sprite and the localized tooltip.
 */
using UnityEngine;

public class FullscreenToggle : MonoBehaviour {
    public string fullscreenSprite, windowedSprite;
    public UILabel myTooltip;
    UIButton _myButton;

    void Awake()
    {
        _myButton = GetComponent<UIButton>();
    }

	void Start ()
    {
        PelteTo.DisplayManager.use.OnFullscreenFlip += HandleOnFullscreenFlip;
	}
	
	void Update ()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(PelteTo.DisplayManager.use.isFullscreen)
            {
                PelteTo.DisplayManager.use.ToggleFullscreen();
            }
        }
	}

    /// <summary>
    /// The sprite and tooltip show the action the button will take next, so fullscreen shows the
    /// windowed sprite; SetState reapplies Normal so the new sprite appears at once.
    /// </summary>
    void HandleOnFullscreenFlip(bool isFullscreen)
    {
        if(isFullscreen)
        {
            _myButton.normalSprite = windowedSprite;
            myTooltip.text = I2.Loc.ScriptLocalization_CS.Get("Exit full screen");
        }
        else
        {
            _myButton.normalSprite = fullscreenSprite;
            myTooltip.text = I2.Loc.ScriptLocalization_CS.Get("Full screen");
        }
        _myButton.SetState(UIButtonColor.State.Normal, false);
    }

    void OnClick()
    {
        PelteTo.DisplayManager.use.ToggleFullscreen();
    }
}
