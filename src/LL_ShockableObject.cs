/*
 * Scenery that reacts to a spark by swapping to shockedTexture, playing particles, spawning a
 * spark effect and telling the level an attempt and a tree hit occurred. It then pauses cloud
 * charge separation for 2 s, waits delayBeforeReturningToNormal, and Reset restores the before
 * texture and stops particles. OnSpark, DoSpark and Reset are virtual so subclasses can redirect
 * the visuals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class LL_ShockableObject : MonoBehaviour{
	
	public DragonLevel level;
	
	public Texture2D beforeTexture;
	public Texture2D shockedTexture;
	
	public GameObject sparkParticles;
	
	public GameObject feedbackText;
	
	public ParticleSystem particles;
	
	public float delayBeforeReturningToNormal = 3.0f;
	// Use this for initialization
	void Start () {
		if(beforeTexture!=null){
			this.GetComponent<Renderer>().material.mainTexture = beforeTexture;
		}
		
		if(particles!=null){
			particles.Stop();
		}
	}
	
	public virtual void Reset(){
		if(beforeTexture!=null){
			this.GetComponent<Renderer>().material.mainTexture = beforeTexture;
		}
		
		if(particles!=null){
			particles.Stop();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public virtual void OnSpark(){
		StartCoroutine("DoSpark");
	}
	
	public virtual IEnumerator DoSpark(){
		// Logging needs both the data instance and a dragon, since the entry includes the dragon's
		// position.
		if(WELVEVELData.instance!=null&&level.dragon!=null){
			WELVEVELData.instance.Log(Game.instance.userID, "LL_TreeShock", "P:" + level.cloud.transform.position.ToString() + "|C:" + level.cloud.GetComponentInChildren<SL_Ion>().charge + "|D:" + level.dragon.transform.position.ToString() + "|T:" + transform.position.ToString());
		}
		if(Game.instance.sounds.zap!=null)AudioSource.PlayClipAtPoint(Game.instance.sounds.zap, Camera.main.transform.position, Game.instance.options.FXVolume);
		if(shockedTexture!=null){
			this.GetComponent<Renderer>().material.mainTexture = shockedTexture;
		}	
		if(particles!=null){
			particles.Play();
		}
		if(sparkParticles!=null){
			GameObject.Instantiate(sparkParticles, transform.position, transform.rotation);
		}
		
		level.AttemptMade();
		level.TreeHit();
		level.ResetCloudAnimation();
		
		// Matches the cloud point's negatives to its positives before separation is run again.
		level.cloudChargePoint.numberOfNegatives = level.cloudChargePoint.numberOfPositives;
		level.CloudChargeSeparation();
		
		level.cloudSeparationPaused = true;
		
		yield return new WaitForSeconds(2.0f);
		
		level.cloudSeparationPaused = false;
		
		yield return new WaitForSeconds(delayBeforeReturningToNormal);
		
		Reset();
	}
}
