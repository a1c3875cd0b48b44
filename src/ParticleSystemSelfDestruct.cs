using UnityEngine;

public class ParticleSystemSelfDestruct : MonoBehaviour {

	void Start () 
	{
		ParticleSystem particleSystem = this.GetComponent<ParticleSystem> ();
		
		// Destroys the whole object once the system's duration elapses, so effects built from this
		// prefab clean themselves up.
		Destroy (this.gameObject, particleSystem.duration);
	}

	void Update () {
	
	}


}
