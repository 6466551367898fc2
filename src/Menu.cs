/*
 * Holds the most recently awakened Menu in a static field, with a tracking flag.
 */
using UnityEngine;

public class Menu : MonoBehaviour {

	public static Menu instance;
	
	public bool tracking;
	
	void Awake () {
		instance = this;
	}
}
