/*
 * Each frame, reads a 0 to 1 screen position from the mouse or the tracked right hand. It then
 * raycasts to see whether that spot lies over the tCongruency zone, showing the hand and zone
 * marker when it does not. GetPosition exposes the position, which subclasses may compute
 * differently.
 */
using UnityEngine;

public class MoveDragon : MonoBehaviour {

	/// <summary>
	/// Fetched lazily in Update, since the manager may not exist yet when this starts.
	/// </summary>
	InteractionManager manager;
	
	/// <summary>
	/// Viewport coordinates. Z is set to 10 each frame as the depth used by ViewportToWorldPoint.
	/// </summary>
	protected Vector3 vPosition = Vector3.one;
	public bool bUseMouse = false;
	
	public Transform tCongruency;
	public Transform tHand;
	public bool bIsCongruent = false;
	public bool bForceCongruency = false;
	public bool bAlwaysShowZones = false;
	
	public LL_ControllableDragon dragon;
	public LayerMask congruentLayer;

	public virtual Vector3 GetPosition()
	{
		return vPosition;
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!Game.instance.acceptInputs) 
		{
			tHand.gameObject.SetActive(false);
			
			if (!bAlwaysShowZones) 
			{
				tCongruency.gameObject.GetComponent<Renderer>().enabled = false;
			}
			
			return;
		}
		
		if (manager == null) 
		{
			manager = InteractionManager.Instance;
		}
		
		// Mouse pixels are divided by the screen size to give 0 to 1 viewport values. When the
		// hand is not tracked, the last position is kept.
		if (bUseMouse) 
		{
			vPosition = new Vector3(Input.mousePosition.x/Screen.width,
			                        Input.mousePosition.y/Screen.height,
			                        0);
		} 
		else if(manager != null && manager.IsInteractionInited() && manager.GetRightHandState () != KinectInterop.HandState.NotTracked)
		{
			vPosition = manager.GetRightHandScreenPos();
		}
		
		vPosition.z = 10;
		
		if (!bForceCongruency) 
		{
			if (tHand && tCongruency) 
			{
				CheckCongruency ();
			}
		} 
		else 
		{
			bIsCongruent = true;
		}
		
		MoveArrows ();
	}
	
	/// <summary>
	/// World x comes from the viewport position and y from the dragon's own mapping. A ray from z 0
	/// along +z, limited to congruentLayer, decides whether the spot is over tCongruency.
	/// </summary>
	protected virtual void CheckCongruency()
	{
		bool isCongruent = false;
		
		Vector3 vDragonWorldPos = Camera.main.ViewportToWorldPoint(vPosition);
		vDragonWorldPos.y = dragon.CalculateDragonPosition(vPosition).y;
		Vector3 pos = new Vector3(vDragonWorldPos.x, vDragonWorldPos.y, 0f);
		
		Ray ray = new Ray(pos, new Vector3(0, 0, 1000));
		Debug.DrawRay(ray.origin, ray.direction*1000, Color.red);
		
		RaycastHit hit;
		// The ray has no length limit and sees only the congruent layer.
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, congruentLayer)) 
		{
			if (tCongruency == hit.transform) 
			{
				isCongruent = true;
			}
		}
		
		Vector3 vDragonWorldPosDepth = Camera.main.ViewportToWorldPoint(vPosition);
		tHand.transform.position = new Vector3(vDragonWorldPosDepth.x, dragon.CalculateDragonPosition(vPosition).y, vDragonWorldPosDepth.z);
		
		// The marker and zone show when the spot is off the zone, or always when bAlwaysShowZones
		// is set.
		if (isCongruent == false) 
		{
			tCongruency.gameObject.GetComponent<Renderer>().enabled = true;
			tHand.gameObject.SetActive(true);
		} 
		else if (bAlwaysShowZones) 
		{
			tCongruency.gameObject.GetComponent<Renderer>().enabled = true;
			tHand.gameObject.SetActive(true);
		}
		else
		{
			tCongruency.gameObject.GetComponent<Renderer>().enabled = false;
			tHand.gameObject.SetActive(false);
		}

		bIsCongruent = isCongruent;
	}
	
	/// <summary>
	/// GetKeyDown fires for a single frame, so each press nudges x and y once by deltaTime × 10,
	/// for example about 0.16 at 60 fps.
	/// </summary>
	void MoveArrows()
	{
		float change = 0f;
		float speed = 10;
		if(Input.GetKeyDown (KeyCode.UpArrow))
		{
			change = Time.deltaTime * speed;
		}
		else if (Input.GetKeyDown (KeyCode.DownArrow))
		{
			change = Time.deltaTime * -speed;
		}
		
		vPosition += new Vector3 (change, change, 0);
	}
}
