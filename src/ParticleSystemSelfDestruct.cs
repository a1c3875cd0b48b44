/*
 * Destroys its own object once its particle system's duration has elapsed.
 */
using UnityEngine;

public class ParticleSystemSelfDestruct : MonoBehaviour {

	void Start () 
	{
		Destroy (this.gameObject, this.GetComponent<ParticleSystem> ().duration);
	}

	void Update () {
	
	}


}
