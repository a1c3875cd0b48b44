using UnityEngine;

/// <summary>
/// A bird made by BirdSpawner. It flies along +x at fSpeed units a second; its child SL_Ion joins
/// the level's universe so LL_SparkMaker can strike it.
/// </summary>
public class BirdScript : MonoBehaviour
{
	public float fSpeed;
	public LightningLevel level;

	void Start()
	{
		GetComponentInChildren<SL_Ion>().Universe = level.universe;
	}

	void Update()
	{
		transform.position += Vector3.right * fSpeed * Time.deltaTime;
	}

	/// <summary>
	/// Sent by LL_SparkMaker to the parent of the ion it struck.
	/// </summary>
	public void OnSpark()
	{
		level.BirdHit();
		Destroy(gameObject);
	}
}
