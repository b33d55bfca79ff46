/*
 * Lists the local licence keys one per line, in a settings row that is shown only when the
 * application runs in local mode. UpdateUI builds the text from LocalKeyController's key list and
 * resizes the NestedExpando on the feedback label. Start must fetch that component before the
 * first UpdateUI call, and after that the row is rebuilt on each ApplicationVariables OnChange
 * event.
 */
using UnityEngine;

public class Settings_UpdateLocalLicUI : MonoBehaviour {
	public UILabel keyFeedback;
	public GameObject localKeysListItem;
	

	private NestedExpando nestedExpandoForKeylist;

	void UpdateUI(){
		
		
		if(PelteTo.ApplicationVariables.isLocal == true){
			localKeysListItem.SetActive(true);
            int nbKeys = 0;
            // Without a key controller the count stays 0, and the "No Local Keys" branch is used.
            if (PelteTo.LocalKeyController.use != null) nbKeys = PelteTo.LocalKeyController.use.myLocalKeys.keys.Count;

			if(nbKeys <= 0){
				keyFeedback.text = "No Local Keys";
				nestedExpandoForKeylist.baseHeight = 16;
			}else{
				int n = 0;
				string displayString = string.Empty;
				foreach (CAUserKey thisKey in PelteTo.LocalKeyController.use.myLocalKeys.keys){
					if(n > 0) displayString += "\n";
					// Both product names in the key's type name are replaced by the current brand
					// name. Then known English phrases are swapped for their localized text, and
					// the days remaining are appended.
					displayString +=thisKey.KeyTypeName.Replace("QuareRa 3D",BrandController.use.BrandName).Replace("ObvoRa 3D",BrandController.use.BrandName);
					displayString = displayString.Replace("for Desktop",I2.Loc.ScriptLocalization_CS.Get("for Desktop"));
					displayString = displayString.Replace("for zSpace",I2.Loc.ScriptLocalization_CS.Get("for zSpace"));
					displayString = displayString.Replace("for Stereoscopic 3D",I2.Loc.ScriptLocalization_CS.Get("for Stereoscopic 3D"));
					displayString = displayString.Replace("Demo User",I2.Loc.ScriptLocalization_CS.Get("Demo User"));
					displayString = displayString.Replace("Enable",I2.Loc.ScriptLocalization_CS.Get("Enable"));
					displayString += " - ";
					displayString += thisKey.DaysLeft().ToString();
					displayString += " " + I2.Loc.ScriptLocalization_CS.Get("Days Left");
					n ++;
				}
				keyFeedback.text = displayString;
				// Sixteen units of height per key, so three keys give a baseHeight of 48.
				nestedExpandoForKeylist.baseHeight =  16 * nbKeys;
			}
			// Makes the expando lay out again with the new height, whichever branch ran.
			nestedExpandoForKeylist.TriggerUpdate();
		}else{
			localKeysListItem.SetActive(false);
		}
	}
	

	
	// Use this for initialization
	void Start () {
		nestedExpandoForKeylist = keyFeedback.GetComponent<NestedExpando>();
        PelteTo.ApplicationVariables.use.OnChange += UpdateUI;
		UpdateUI();
	}

    void OnDestroy() {
        if (PelteTo.ApplicationVariables.use != null) {
            PelteTo.ApplicationVariables.use.OnChange -= UpdateUI;
        }
    }
}
