/*
 * Builds the list of local license keys. For each key the running product recognizes, it works out
 * a title, an expiration text and color, and a masked ID, then instantiates a LocalKeyFeedback row
 * under this object and stacks the rows downward. Keys whose type is not one of the product's
 * standalone, stereoscopic 3D or zSpace types are skipped. The feedback object is hidden once a
 * row has been added.
 */
using UnityEngine;

public class LocalKeys_GUI : MonoBehaviour {
	public GameObject LocalKeyFeedbackPrefab;
	public GameObject feedback;
	
	private UIWidget myWidget;
	// Use this for initialization
	void Start () {
        // Local position of the first row; each added row moves it further down.
        Vector3 labelStart = new Vector3(0, -27, 0);

		myWidget = GetComponent<UIWidget>();
		
		foreach(CAUserKey key in PelteTo.LocalKeyController.use.myLocalKeys.keys)
		{
			string title = string.Empty;
			
			// ObvoRa accepts the plain and _Floating key types, while other products accept only
			// the CS type names.
			if(PelteTo.ProductManager.use.product == PelteTo.ProductManager.Product.ObvoRa)
			{

				if(key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAStandalone) ||
					key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CAStandalone_Floating))
				{
					title = "Authorized for Standalone";
				}
				else if(key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.VREnabled) ||
					key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.VREnabled_Floating))
				{
					title = "Authorized for Stereoscopic 3D";
				}
                else if (key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled) ||
                    key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled_Floating))
                {
                    title = "Authorized for zSpace";
                }
                else
                {
                    continue;
                }

			}
			else
			{
				if(key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.CSStandalone))
				{
					title = "Authorized for Standalone";
				}
                else if (key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.VREnabled_CS))
                {
                    title = "Authorized for Stereoscopic 3D";
                }
                else if (key.KeyTypeId == KeyTypeIdLookup.use.GetId(KeyTypeIdLookup.KeyTypeName.zSpaceEnabled_CS))
                {
                    title = "Authorized for zSpace";
                }
                else
                {
                    continue;
                }

			}


            
            // A key without an expiration date keeps this text in green.
            string exp = "Expires: NA";
            Color expColor = Color.green;
			
			// HasExpirationDate is an integer flag, and only the value 1 counts as having a date.
			if(key.HasExpirationDate == 1)
			{
				//MMM d yyyy
				System.DateTime expDate = System.DateTime.Parse(key.ExpirationDateTime);
				string shortDate = "MMM d yyyy";
				string dateString = expDate.ToString(shortDate);
				
				
				//30 day notice
				System.TimeSpan testDate = expDate.Subtract(System.DateTime.Now);
		
				double total = testDate.TotalDays;
				
				// The cast truncates toward zero: 1.9 days left gives 1 and reads Expires tomorrow
				// in yellow, 45.2 gives Expires in 45 days in green, and 12.5 gives 12 days in
				// yellow because 12 is under 30.
				int val = (int)total;

				if(val < 0)
				{
					exp = "Expired on " + dateString;
					expColor = Color.red;
				}
				//expires today
				else if(val == 0)
				{
					exp = "Expires today (" + dateString + ")";
					expColor = Color.red;
				}
				//expires tomorrow
				else if(val == 1)
				{
					exp = "Expires tomorrow (" + dateString + ")";
					expColor = Color.yellow;
				}
				else //general case
				{
					exp = "Expires in " + val.ToString() + " days (" + dateString + ")";	
					if(val < 30)
					{                        
						expColor = Color.yellow;
					}
				}
			}
			
			string noLastFiveKey = key.UniqueId;
			// Replaces the last five characters with asterisks, so ABCD1234XY becomes ABCD1*****;
			// Remove throws if the ID is shorter than five characters.
			noLastFiveKey = noLastFiveKey.Remove((noLastFiveKey.Length -5),5) + "*****";
			
			
			string keyID = "Key ID: " + noLastFiveKey;
			
			GameObject newFeed = (GameObject)Instantiate(LocalKeyFeedbackPrefab); 
			
			LocalKeyFeedback fb = newFeed.GetComponent<LocalKeyFeedback>();
			
			// myKey is set after the other values because LocalKeyFeedback.Start waits for it
			// before reading them.
			fb.titleStr = title;
			fb.expStringColor = expColor;
			fb.expString = exp;
			fb.idStr = noLastFiveKey;
			fb.myKey = key;
			
			newFeed.transform.parent = transform;
			newFeed.transform.localScale = Vector3.one;
			newFeed.transform.localRotation = Quaternion.identity;
			newFeed.transform.localPosition = labelStart;
			
			//offset for the next location
			UIWidget w = newFeed.GetComponent<UIWidget>();
			// The next row starts below this one by its widget height plus a 5-unit gap, so a
			// 40-high row moves y from -27 to -72.
			labelStart.y = labelStart.y - (w.height +5);
			
			// Hides the feedback object once any row is added; with no listed keys it keeps its
			// state.
			feedback.SetActive(false);
		}
	}
}
