/*
 * Opens URL on click, through the page's window.open in a new tab on the web platform and through
 * Application.OpenURL elsewhere.
 */
using UnityEngine;

public class ShowWebpageOnClick : MonoBehaviour {
    public string URL;

    void OnClick()
    {
        if (PelteTo.ApplicationVariables.use.osPlatform == PelteTo.ApplicationVariables.OSPlatform.Web)
        {
            Application.ExternalCall("window.open", URL, "_blank");
        }
        else
        {
            Application.OpenURL(URL);
        }
    }
}
