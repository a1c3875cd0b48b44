/*
 * Spawns copies of a bird prefab as children of this object on a timer while the linked level
 * runs. StartSpawning launches a coroutine that first waits for level.isRunning to turn true. Each
 * TimeBetweenBirds seconds it then places a bird at x = -200, a weighted random height and
 * zPosition, and hands it BirdSpeed and the level. ClearBirds destroys every child bird.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BirdSpawner : MonoBehaviour {
	public Transform BirdPrefab;
	public LightningLevel level = null;
	public float TimeBetweenBirds = 4.0f;
	public float BirdSpeed = 2.0f;
	public float zPosition = 100.0f;


	public void StartSpawning ()
	{
		// Started by name so that StopSpawning can stop it with the same string.
		StartCoroutine("SpawnBirds");
	}

	public void StopSpawning ()
	{
		StopCoroutine("SpawnBirds");
	}


	public void ClearBirds ()
	{
		BirdScript[] birds = GetComponentsInChildren<BirdScript>();
		foreach (BirdScript bird in birds)
		{
			Destroy(bird.gameObject);
		}
	}


	private float GetRandomYPosition() {
		
		// The integer Range excludes its upper bound, so iRoll runs 0 to 9 and the three height
		// bands split 6/3/1.
		int iRoll = UnityEngine.Random.Range (0, 10);
		//60% chance of being up high
		if (iRoll < 6)
			return UnityEngine.Random.Range (45.0f, 61.0f);
		//30% chance of being up lower
		else if (iRoll < 9)
			return UnityEngine.Random.Range (20.0f, 45.0f);
		//10% chance of beign lower 
		else
			return UnityEngine.Random.Range (-20.0f, 20.0f);
		
	}


	private IEnumerator SpawnBirds() 
	{
		while (level.isRunning == false)
		{
			yield return new WaitForEndOfFrame();
		}

		while (level.isRunning == true)
		{
			float randomY = GetRandomYPosition();

            Vector3 vBirdPos = new Vector3(-200, randomY, zPosition);

            Transform bird = Instantiate(BirdPrefab, vBirdPos, Quaternion.identity);          
            bird.transform.parent = transform;
            BirdScript birdScript = bird.GetComponent<BirdScript>();

			birdScript.fSpeed = this.BirdSpeed;
			birdScript.level = this.level;
			

			yield return new WaitForSeconds(TimeBetweenBirds);
		}
	}
	
}
