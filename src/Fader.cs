/*
 * Fades an object by driving the "_Cutoff" float on its renderer's material, which lies between 0
 * and 1. Start sets 0 when startFull is on and 1 otherwise. The FadeOut and FadeIn coroutines each
 * play an optional clip at the main camera. They then step the cutoff by blendSpeed once per frame
 * and snap it to its end value.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour {

	public bool startFull;
	public float blendSpeed = 0.01f;

	/// <summary>
	/// Each read or write looks up the Renderer and its material again.
	/// </summary>
	public float cutoff {
		get {
			return GetComponent<Renderer>().material.GetFloat("_Cutoff");
		}
		set {
			GetComponent<Renderer>().material.SetFloat("_Cutoff", value);
		}
	}

	// Use this for initialization
	void Start () {
		if(startFull) {
			GetComponent<Renderer>().material.SetFloat("_Cutoff", 0.0f);
		}
		else {
			GetComponent<Renderer>().material.SetFloat("_Cutoff", 1.0f);
		}
	}

	// Update is called once per frame
	void Update () {
	}

	public IEnumerator FadeOut() {

		if(Game.instance.sounds.fadeOut != null) {
			AudioSource.PlayClipAtPoint(Game.instance.sounds.fadeOut, Camera.main.transform.position, Game.instance.options.FXVolume);
		}

		GetComponent<Renderer>().material.SetFloat("_Cutoff", 1.0f);
		
		// With blendSpeed 0.01, the loop runs while the cutoff is above 0.11, so it takes about 89
		// frames before the value snaps to 0.
		while(cutoff > 0.1f + blendSpeed) {
			
			GetComponent<Renderer>().material.SetFloat("_Cutoff", Mathf.MoveTowards(cutoff, 0.0f, blendSpeed));
			
			yield return null;
		}
		
		GetComponent<Renderer>().material.SetFloat("_Cutoff", 0.0f);
		
		yield return null;

	}

	public IEnumerator FadeIn() {

		if(Game.instance.sounds.fadeIn != null) {
			AudioSource.PlayClipAtPoint(Game.instance.sounds.fadeIn, Camera.main.transform.position, Game.instance.options.FXVolume);
		}
		
		GetComponent<Renderer>().material.SetFloat("_Cutoff", 0.0f);
		
		// The loop stops just below 0.98, and the value is then set to exactly 1.
		while(cutoff < 0.98f - blendSpeed) {
			
			GetComponent<Renderer>().material.SetFloat("_Cutoff", Mathf.MoveTowards(cutoff, 1.0f, blendSpeed));
			
			yield return null;
		}
		
		GetComponent<Renderer>().material.SetFloat("_Cutoff", 1.0f);
		
		yield return null;

	}
}
