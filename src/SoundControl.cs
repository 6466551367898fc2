using UnityEngine;

public class SoundControl : MonoBehaviour {

	public static SoundControl instance;
	
	// One source a channel, set in the editor.
	public AudioSource[] channels;
	
	void Awake () {
		instance = this;
	}
	
	public void Play (int channel, AudioClip clip) {
		channels[channel].clip = clip;
		channels[channel].Play();
	}
}
