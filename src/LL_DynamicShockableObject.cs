/*
 * Shockable object whose visuals live on a separate transform, tObject: texture swaps go to its
 * renderer, and its first child is shown before a shock and hidden after one. Otherwise the spark
 * sequence follows the base class: it reports a tree hit and an attempt, pauses cloud separation
 * for 1 s, then resets after delayBeforeReturningToNormal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class LL_DynamicShockableObject : LL_ShockableObject{
	
	public Transform tObject;
	
	void Start () {
		if(beforeTexture!=null){
			tObject.GetComponent<Renderer>().material.mainTexture = beforeTexture;
			// Child 0 is enabled whenever the before texture is applied and disabled when the
			// shocked texture goes on.
			tObject.GetChild(0).gameObject.SetActive(true);
		}
		
		if(particles!=null){
			particles.Stop();
		}
	}
	
	public override void Reset(){
		if(beforeTexture!=null){
			tObject.GetComponent<Renderer>().material.mainTexture = beforeTexture;
			tObject.GetChild(0).gameObject.SetActive(true);
		}
		
		if(particles!=null){
			particles.Stop();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public override void OnSpark(){
		StartCoroutine("DoSpark");
	}
	
	public override IEnumerator DoSpark(){
		if(WELVEVELData.instance!=null&&level.dragon!=null){
			WELVEVELData.instance.Log(Game.instance.userID, "LL_TreeShock", "P:" + level.cloud.transform.position.ToString() + "|C:" + level.cloud.GetComponentInChildren<SL_Ion>().charge + "|D:" + level.dragon.transform.position.ToString() + "|T:" + transform.position.ToString());
		}
		if(Game.instance.sounds.zap!=null)AudioSource.PlayClipAtPoint(Game.instance.sounds.zap, Camera.main.transform.position, Game.instance.options.FXVolume);
		if(shockedTexture!=null){
			tObject.GetComponent<Renderer>().material.mainTexture = shockedTexture;
			tObject.GetChild(0).gameObject.SetActive(false);
		}	
		if(particles!=null){
			particles.Play();
		}
		if(sparkParticles!=null){
			GameObject.Instantiate(sparkParticles, transform.position, transform.rotation);
		}
		
		level.TreeHit();
		
		level.AttemptMade();
		level.ResetCloudAnimation();
		
		// Matches the cloud point's negatives to its positives before charge separation is run
		// again.
		level.cloudChargePoint.numberOfNegatives = level.cloudChargePoint.numberOfPositives;
		level.CloudChargeSeparation();
		level.cloudSeparationPaused = true;
		
		// Separation resumes after 1 s here, against 2 s in the base class.
		yield return new WaitForSeconds(1.0f);
		
		level.cloudSeparationPaused = false;
		
		yield return new WaitForSeconds(delayBeforeReturningToNormal);
		
		Reset();
	}
}
