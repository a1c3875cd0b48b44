/*
 * Keeps the list of ions belonging to one universe, in step with each ion's Universe property, and
 * sums an inverse-square field at a point from the listed particles.
 */
using UnityEngine;
using System.Collections;
using System;

public class SL_Universe : MonoBehaviour
{

	public ArrayList particles;
	public bool isFrozen = false;

	void Awake ()
	{
		if (particles == null) {
			particles = new ArrayList ();
		}

	}

	// Update is called once per frame
	void Update () {
	
	}
	
	public int Count(){
		return particles.Count;
	}

	public void AddParticle(SL_Ion particleToAdd)
	{
		if (particles == null) {
			particles = new ArrayList();
		}

		// An ion not yet pointing here goes through its Universe setter, which leaves any old
		// universe and calls back into this method. The return stops a second add.
		if(particleToAdd.Universe != this){ 
			particleToAdd.Universe = this;	
			return;
		}

		particles.Add(particleToAdd);

	}
	
	public void RemoveParticle(SL_Ion particleToRemove)
	{
		if (particles == null) {
			particles = new ArrayList();
		}

		particles.Remove (particleToRemove);
		particleToRemove.Universe = null;
		// Leaving a universe also detaches the ion from its parent transform.
		particleToRemove.transform.parent = null;
	}

	public void Remove(SL_Ion particleToRemove)
	{
		RemoveParticle (particleToRemove);
	}

	public void Add(SL_Ion particleToAdd)
	{
		AddParticle (particleToAdd);
	}

	public Vector3 fieldVectorAt(Vector3 position){
		return fieldVectorAt (position, null);
	}

	public Vector3 fieldVectorAt(Vector3 position, ChargedParticle ignoreParticle)
	{
		Vector3 total = new Vector3 (0, 0, 0);

		foreach (ChargedParticle particle in particles) { 

			if(particle == ignoreParticle){ 
				Debug.Log ( "Skipping Particle " + particle.name);
				continue;
			}
			
			float distance = Vector3.Distance (position, particle.position);
			
			// Example: with kModifier 1, charge +2 at distance 2 gives magnitude 0.5 pointing away
			// from the particle, while charge -2 gives 0.5 pointing toward it.
			float magnitudeOfForce = GameManager.kModifier * Mathf.Abs (particle.charge) / (distance * distance);
			
			Vector3 directionOfForce = position - particle.position;
			directionOfForce.Normalize ();
			
			if (particle.charge < 0) {
				directionOfForce *= -1.0f;
			}
			total += magnitudeOfForce * directionOfForce;
		}

		return total;
	}
}
