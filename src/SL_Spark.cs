/*
 * Draws a short-lived lightning bolt between startPoint and endPoint from legacy emitter particles
 * jittered by Perlin noise, with an optional flickering light and a lightning ball placed at one
 * end. Start emits zigs particles and runs the Spark and Flash coroutines, both bounded by
 * boltLifespan, while the object itself is destroyed after the same span. StopSpark halts both
 * coroutines and clears the particles early.
 */
using UnityEngine;
using System.Collections;

public class SL_Spark : MonoBehaviour {
	public int zigs = 100;
	public float speed = 1f;
	public float scale = 1f;
	public Vector3 startPoint;
	public Vector3 endPoint;
	public float boltLifespan;
	public float minFlashTime;
	public float maxFlashTime;
	public float minFlashDelay;
	public float maxFlashDelay;
	public float sparkExplosionSize;
	
	
	public Light startLight;
	public Light endLight;
	public Light flashLight;

	private Perlin noise;
	private float oneOverZigs;
	private float startTime;
	
	private Particle[] particles;

	public bool endSpark = false;

	public LightningBall lightningBall;
	
	
	void Start()
	{
		oneOverZigs = 1f / zigs;

		// Automatic emission is off, so StartSpark emits exactly zigs particles once and the Spark
		// coroutine repositions that fixed set.
		GetComponent<ParticleEmitter>().emit = false;

		Destroy (this.gameObject, boltLifespan);

		StartSpark();
	}

	void Update ()
	{

	}

	public void StartSpark()
	{
		transform.position = startPoint;

		GetComponent<ParticleEmitter>().Emit(zigs);
		particles = GetComponent<ParticleEmitter>().particles;
		StartCoroutine( "Spark");

		if (flashLight != null)
			StartCoroutine( "Flash");
	}

	
	public void StopSpark()
	{
		StopCoroutine("Spark");
		

		if (flashLight != null)
			StopCoroutine("Flash");
		
		GetComponent<ParticleEmitter>().ClearParticles();
		particles = null;
	}



	IEnumerator Flash()
	{
		// keep the flash time for the duration of the bolt
		float endTime = Time.time + boltLifespan;

		while(true)
		{
			float flashTime = UnityEngine.Random.Range(minFlashTime, maxFlashTime);
			float flashDelay = UnityEngine.Random.Range(minFlashDelay, maxFlashDelay);

			flashLight.enabled = true;
			yield return new WaitForSeconds(flashTime);
			
			flashLight.enabled = false;
			yield return new WaitForSeconds(flashDelay);

			// The end time is checked only after a full on-off cycle, so flashing can run up to
			// one flash plus one delay past boltLifespan.
			if (Time.time > endTime){
				break;
			}
		}
		
		

		yield return null;
	}

	void Explosion(Vector3 pos) {
		lightningBall.gameObject.transform.position = pos;
		lightningBall.transform.parent = Game.instance.objectsToBeDeleted.transform;
		// Scale is multiplied, not set, so each call to Explosion enlarges the ball again.
		lightningBall.transform.localScale *= sparkExplosionSize;
	}

	IEnumerator Spark()
	{
		// keep the flash time for the duration of the bolt
		float endTime = Time.time + boltLifespan;	

		Debug.Log ("Sparking from " + startPoint + " to " + endPoint + ".");

		if (endSpark) {
			Explosion(endPoint);
		} else {
			Explosion(startPoint);
		}


		while(true)
		{
			if (noise == null) {
				noise = new Perlin();
			}
			// Different multipliers per axis sample the noise at different points, so x, y and z
			// jitter independently.
			float timex = Time.time * speed * 0.1365143f;
			float timey = Time.time * speed * 1.21688f;
			float timez = Time.time * speed * 2.5564f;

			for (int i = 0; i < particles.Length; i++)
			{
				// Particles are spread evenly from startPoint at fraction i/zigs. With zigs 100,
				// particle 99 lands at 0.99, just short of endPoint before jitter.
				Vector3 position = Vector3.Lerp(startPoint, endPoint, oneOverZigs * i);
				Vector3 offset = new Vector3(noise.Noise(timex + position.x, timex + position.y, timex + position.z),
				                             noise.Noise(timey + position.x, timey + position.y, timey + position.z),
				                             noise.Noise(timez + position.x, timez + position.y, timez + position.z));
				// The jitter is weighted by i/zigs, so particle 0 stays at startPoint and
				// displacement grows toward the far end.
				position += (offset * scale * (i * oneOverZigs)); 
				
				particles[i].position = position;
				particles[i].color = Color.white;
				particles[i].energy = 1.0f;
			}
			
			GetComponent<ParticleEmitter>().particles = particles;

			if (GetComponent<ParticleEmitter>().particleCount >= 2)
			{
				if(startLight)
				{
					startLight.enabled = true;
					startLight.transform.position = particles[0].position;
				}
				if(endLight)
				{
					endLight.enabled = true;
					endLight.transform.position = particles[particles.Length - 1].position;
				}
			}

			if (Time.time > endTime){
				break;
			}
			yield return null;
		}
		if(startLight != null)
			startLight.enabled = false;
		if(endLight != null)
			endLight.enabled = false;
		
		GetComponent<ParticleEmitter>().ClearParticles();
		particles = null;
		
		yield return null;
	}
}
