/*
 * Shows a popup list above this button with one item per dictionary key; only the keys are used.
 * Items are clones of LabelInstance placed 50 units apart inside the popup's "Scroll
 * View/Container". Clicking an item copies its text into showLabel, runs OnValueChange only if the
 * text changed, and closes the popup. The popup and its item array are returned to the caller
 * through out parameters.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopListButton: MonoBehaviour
{
    public GameObject MyPopupList;
    GameObject MyPopupListInstance;

    public GameObject LabelInstance;
    GameObject[] labellist;
    public List<EventDelegate> OnValueChange = new List<EventDelegate>();
    public Font MyFont;
    public UILabel showLabel;

    public void AddPopupList(Dictionary<string, string> dic, out GameObject popinstance, out GameObject[] labels)
    {
        // Destroys any open popup and clears labellist before building a new one.
        ClosePopupList();
		if(labellist != null) {
			popinstance = MyPopupListInstance;
			labels = labellist;
			return;
		}
		
		MyPopupListInstance = Instantiate(MyPopupList) as GameObject;
        MyPopupListInstance.transform.parent = this.transform.parent;
		// Placed 150 units above this button, in the parent's local space.
		MyPopupListInstance.transform.localPosition = new Vector3(this.transform.localPosition.x,this.transform.localPosition.y+150);
		Debug.Log("position:"+transform.position);
		Debug.Log("localPosition="+transform.localPosition);
        MyPopupListInstance.transform.localScale = new Vector3(1, 1, 1);
		
		GameObject Container = MyPopupListInstance.transform.FindChild("Scroll View/Container").gameObject;
      
        string[] keylist = CollectionToArray(dic.Keys);
        labellist = new GameObject[keylist.Length];
        // With no keys the shown label is cleared and an empty popup with a zero-length item array
        // is returned.
        if (keylist.Length == 0)
        {
            showLabel.GetComponent<UILabel>().text = string.Empty;
            popinstance = MyPopupListInstance;
            labels = labellist;
            return;
        }
        var firstlabel = Instantiate(LabelInstance) as GameObject;
        for (int i = 0; i < keylist.Length; i++)
        {
            Debug.Log(keylist[i]);
            if (i == 0) labellist[i] = firstlabel;
            else labellist[i] = Instantiate(labellist[i - 1]) as GameObject;
            labellist[i].name = "0" + i;
            labellist[i].transform.parent = Container.transform;
            labellist[i].transform.localScale = Vector3.one;
            // Each item's y is i times 50, so the third key sits at y = 100.
            labellist[i].transform.localPosition = new Vector3(0, i * 50, 0);
            var label = labellist[i].transform.GetComponentInChildren<UILabel>(); label.text = keylist[i];
            var btn = UIEventListener.Get(labellist[i]);
            btn.onClick = OnItemClick;
            btn.parameter = label.text;

        }
        popinstance = MyPopupListInstance;
        labels = labellist;
		
		Debug.Log (Container.name);
    }

    void ClosePopupList()
    {
        Destroy(MyPopupListInstance);
		labellist = null;
    }

    void OnItemClick(GameObject go)
    {
        // OnValueChange fires only when the selection differs from the current text; the popup
        // closes either way.
        if (showLabel.text != go.GetComponentInChildren<UILabel>().text)
        {
			showLabel.text = go.GetComponentInChildren<UILabel>().text;
		
			EventDelegate.Execute(OnValueChange);
		}
		
		ClosePopupList();
		
		
    }
	
	string[] CollectionToArray (Dictionary<string,string>.KeyCollection keys) {
		string[] arr = new string[keys.Count];
		
		int i=0;
		
		foreach (string s in keys) {
			arr[i]=s;
			i++;
		}
		
		return arr;
	}
	
	string[] CollectionToArray (Dictionary<string,string>.ValueCollection values) {
		string[] arr = new string[values.Count];
		
		int i=0;
		
		foreach(string s in values) {
			arr[i]=s;
			i++;
		}
		
		return arr;
	}
    
}
