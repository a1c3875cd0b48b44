/*
 * Defines a region, either a sphere of radius width or a box of full size width by height by
 * depth, centred on the transform. IsInCloud tests points against it, and the editor gizmo draws
 * the same shape when selected.
 */
using UnityEngine;

public class ParticleCloud : MonoBehaviour {

	public CloudType type = CloudType.Sphere;
	
	public float width = 1;
	public float height = 0;
	public float depth = 0;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnDrawGizmosSelected()
	{
		// Draw the cloud's shape in yellow at the transform position
		Gizmos.color = Color.yellow;
		
		if (type == CloudType.Sphere) 
		{
			Gizmos.DrawWireSphere(transform.position, width);
		}
		else if (type == CloudType.Rectangle) 
		{
			Vector3 box = new Vector3(width, height, depth);
			Gizmos.DrawWireCube(transform.position, box);
		}
	}
	
	/// <summary>
	/// The sphere test compares squared distances, so no square root is needed. A point exactly on
	/// the surface counts as inside. For the box, edges are inclusive: with width 4 at x 0, x from
	/// -2 to 2 passes. Any other type returns false.
	/// </summary>
	public bool IsInCloud(Vector3 position)
	{
		if (type == CloudType.Sphere) 
		{
			if ((position-transform.position).sqrMagnitude > width * width) 
			{
				return false;
			}
			else
			{
				return true;
			}
		} 
		else if (type == CloudType.Rectangle) 
		{
			if (position.x > transform.position.x + width/2f) 
			{
				return false;
			}
			else if (position.x < transform.position.x - width/2f) 
			{
				return false;
			}
			
			if (position.y > transform.position.y + height/2f) 
			{
				return false;
			}
			else if (position.y < transform.position.y - height/2f) 
			{
				return false;
			}
			
			if (position.z > transform.position.z + depth/2f) 
			{
				return false;
			}
			else if (position.z < transform.position.z - depth/2f) 
			{
				return false;
			}
			
			return true;
		}
		return false;
	}
}
