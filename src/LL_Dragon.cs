/*
 * Base dragon that hovers by cycling through offsets from its spawn point, and reacts to a spark
 * with a log entry, glow, zap sound, an explosion clip and a hit report to the level. Awake
 * records the start pose of every body part so that PlayExplosionAnimation can restore them before
 * each explosion. The pause between moves is secondsBetweenLocationChanges times lives. DoSpark
 * runs as a coroutine that pauses cloud charge separation for 1.25 seconds and stops the glow at
 * the same moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class LL_Dragon : MonoBehaviour{
	
		public AnimationClip[] explodeAnimations;
		
		/// <summary>
		/// Serializable so the parts can be set in the inspector; the three start arrays are filled
		/// in Awake and match parts index for index.
		/// </summary>
		[Serializable]
		public class PartsCollection{
			public Transform[] parts;
			public Vector3[] startLocations;
			public Vector3[] startScales;
			public Quaternion[] startRotations;			
		}
		
		public PartsCollection[] partsCollection;
		public ParticleSystem particles;
		public ParticleSystem dragonGlow;
		
		public GameObject graphics;
		
		public float moveSpeed = 0.3f;
		public float secondsBetweenLocationChanges = 5.0f;
		
		public Vector2[] possibleLocations;
		public int currentLocation = 0;
		public int startingCharge = 5;
		public SL_Ion sparkTarget;
		public int lives = 3;
	
		public DragonLevel level;
		
		public float minTimeBetweenGiggles = 2.5f;
		/// <summary>
		/// Time of the last giggle, used to keep giggles at least minTimeBetweenGiggles apart.
		/// </summary>
		private float lastGiggle;
	
	protected float startX;
	protected float startY;
	protected float lastDecisionTime;
	protected Vector3 targetPosition;
	
	void Awake(){
		lastGiggle = Time.time;
		// Starting at the current position keeps floatAround from moving the dragon before its
		// first decision.
		targetPosition = this.gameObject.transform.position;
		startX = this.transform.position.x;
		startY = this.transform.position.y;
		
		for(int i=0; i<partsCollection.Length; i++){
			partsCollection[i].startLocations = new Vector3[partsCollection[i].parts.Length];
			partsCollection[i].startScales = new Vector3[partsCollection[i].parts.Length];
			partsCollection[i].startRotations = new Quaternion[partsCollection[i].parts.Length];
			for(int j=0; j<partsCollection[i].parts.Length; j++){
				partsCollection[i].startLocations[j] = partsCollection[i].parts[j].position;
				partsCollection[i].startRotations[j] = partsCollection[i].parts[j].rotation;
				partsCollection[i].startScales[j] = partsCollection[i].parts[j].localScale;
			}
		}
	}
	
	void Start () {
		// Backdates the last decision by one full interval so the first floatAround call picks a
		// target at once; with 3 lives and 5 s this is 15 s in the past.
		lastDecisionTime = Time.time - (lives * secondsBetweenLocationChanges);
		if(particles!=null){
			particles.Stop();
		}
	}
	
	
	
	void Update () {
		if(level.isRunning){
			floatAround();
		}
	}
	
	/// <summary>
	/// Restores three lives, stops particles and restarts the graphics animation from its first
	/// frame.
	/// </summary>
	public void  Reset (){
		lives = 3;
		graphics.GetComponent<Animation>().Stop();
		graphics.GetComponent<Animation>().Rewind();
		if(particles!=null){
			particles.Stop();			
		}
		
		graphics.GetComponent<Animation>().Play();
	}
	
	protected void floatAround(){
		if(!graphics.GetComponent<Animation>().isPlaying){
			graphics.GetComponent<Animation>().Play();
		}
		
		// Interval is secondsBetweenLocationChanges times lives, 15 s with the defaults.
		if(Time.time>lastDecisionTime+(secondsBetweenLocationChanges*lives)){
			// possibleLocations are offsets from the spawn point, visited in order and wrapping
			// back to index 0.
			float tx = startX + possibleLocations[currentLocation].x;
			float ty = startY + possibleLocations[currentLocation].y;
			
			targetPosition = new Vector3(tx, ty, this.transform.position.z);
			currentLocation++;
			if(currentLocation>=possibleLocations.Length){
				currentLocation = 0;
			}
			
			lastDecisionTime = Time.time;
			if(Game.instance.sounds.giggle!=null && Time.time>lastGiggle+minTimeBetweenGiggles){
				lastGiggle = Time.time;
				AudioSource.PlayClipAtPoint(Game.instance.sounds.giggle,Camera.main.transform.position, Game.instance.options.FXVolume);
			}
		}
		// Eases a moveSpeed fraction of the remaining distance each frame, so the speed depends on
		// frame rate.
		transform.position = Vector3.Lerp(transform.position, targetPosition, moveSpeed);
	}
	
	
	public void OnSpark(){
		StartCoroutine("DoSpark");
	}
	
	public IEnumerator DoSpark(){
		if(WELVEVELData.instance!=null){
			WELVEVELData.instance.Log(Game.instance.userID, "LL_DragonShock", "P:" + level.cloud.transform.position.ToString() + "|C:" + level.cloud.GetComponentInChildren<SL_Ion>().charge + "|D:" + transform.position.ToString());
		}
		dragonGlow.Play();
		if(Game.instance.sounds.zap!=null)AudioSource.PlayClipAtPoint(Game.instance.sounds.zap, transform.position, Game.instance.options.FXVolume);
		
		this.PlayExplosionAnimation();
		
		// Clears the target's negatives and matches the cloud point's negatives to its positives
		// before separation is redone.
		sparkTarget.numberOfNegatives = 0;
		level.cloudChargePoint.numberOfNegatives = level.cloudChargePoint.numberOfPositives;
		level.CloudChargeSeparation();
		// Separation stays paused until the glow stops 1.25 s later.
		level.cloudSeparationPaused = true;
		level.AttemptMade();
		
		level.DragonHit();
		
		yield return new WaitForSeconds(0.25f);

		yield return new WaitForSeconds(1.0f);
		
		level.cloudSeparationPaused = false;
		
		dragonGlow.Stop();
		
		yield return new WaitForSeconds(1.75f);

		yield return null;
	}
	
	/// <summary>
	/// Puts every part back where Awake recorded it, then plays one explosion clip at random; the
	/// clips' events hide the parts they blow off.
	/// </summary>
	public void PlayExplosionAnimation()
	{
		for(int i=0; i<partsCollection.Length; i++){
			for(int j=0; j<partsCollection[i].parts.Length; j++){
				partsCollection[i].parts[j].gameObject.SetActive(true);
				partsCollection[i].parts[j].position = partsCollection[i].startLocations[j];
				partsCollection[i].parts[j].rotation = partsCollection[i].startRotations[j];
				partsCollection[i].parts[j].localScale = partsCollection[i].startScales[j];
			}
		}
		
		// Random.Range with ints excludes the upper bound, so every clip can be picked; at least
		// one clip is required.
		AnimationClip clip = explodeAnimations[UnityEngine.Random.Range(0, explodeAnimations.Length)];
		graphics.GetComponent<Animation>().Play(clip.name);
	}
}
