using UnityEngine;

public class PeopleLeftDisplay : MonoBehaviour {
	GUIText text;
	int oldPeople = -1;
	
	// Use this for initialization
	void Start () {
		text = GetComponent<GUIText>();
	}
	
	// Update is called once per frame
	void Update () {
		int newPeople = PeopleCounter.instance.people;
		
		// Only rewrites the text when the count changes, starting from -1 so the first frame
		// always writes.
		if( newPeople != oldPeople ) {
			text.text = ""+newPeople;
			oldPeople = newPeople;
		}
	}
}
