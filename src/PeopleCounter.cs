using UnityEngine;

/// <summary>
/// Counts this object's active children as living people; a deactivated child stops counting on the
/// next frame.
/// </summary>
public class PeopleCounter: MonoBehaviour {
	public int people;
	public static PeopleCounter instance;
	
	void Awake() {
		PeopleCounter.instance = this;
	}
		
	// Use this for initialization
	void Start () {
		RefreshCount();
	}
	
	// Update is called once per frame
	void Update () {
		RefreshCount();
	}
	
	void RefreshCount() {
		people = 0;
		int n = transform.childCount;
		for(int i=0; i<n; i++) {
			if( transform.GetChild(i).gameObject.activeSelf ) {
				people ++;
			}
		}
	}
}
