/*
 * On its first Update, plays the LightningBurst animation on every child, waits one second, then
 * destroys its game object.
 */
using UnityEngine;
using System.Collections;

public class LightningBall : MonoBehaviour 
{
	/// <summary>
	/// Keeps the sequence from starting again on later frames.
	/// </summary>
	private bool run = false;
	
	void Update () 
	{
		if(run == false)
			StartCoroutine("StartExplosion");
		
		run = true;
	}
	
	IEnumerator Explode()
	{
		foreach(Transform child in transform)
		{
			child.GetComponent<Animation>().Play("LightningBurst");
		}
		
		yield return new WaitForSeconds(1.0f);
		
		
	}
	
	IEnumerator StartExplosion()
	{
		yield return StartCoroutine("Explode");
		
		Destroy(this.gameObject);
	}
}
