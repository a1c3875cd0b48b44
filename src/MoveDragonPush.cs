using UnityEngine;

/// <summary>
/// Drives the dragon from how far the right hand is pushed towards the sensor, using a depth range
/// set by calibration or SetValues.
/// </summary>
public class MoveDragonPush : MoveDragon {
	
	KinectManager kinectManager;

	protected float fCurrZ;
	/// <summary>
	/// Sentinel values: while either bound is still at its sentinel, GetPosition returns the last
	/// position unchanged.
	/// </summary>
	protected float fMinZ = 10000;
	protected float fMaxZ = -10000;

	public bool bIsCalibrating = true;
	
	public Vector3 vStartPush;
	public Vector3 vEndPush;
	
	public Vector3 vCongruency = Vector3.zero;

	// Use this for initialization
	void Start () 
	{
		kinectManager = KinectManager.Instance;

		vEndPush = tCongruency.transform.position;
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
		
		UpdateHandZPosition ();

		if (bIsCalibrating) 
		{
			CalibrateHand ();
		}
		
		vPosition.z = 10;
		
		if (tHand && tCongruency) 
		{
			CheckCongruency ();
		}
	}
	
	public Vector2 GetValues()
	{
		return new Vector2(fMinZ, fMaxZ);
	}
	public Vector3 GetTempCongruency()
	{
		vEndPush.z = 10f;
		
		return vEndPush;
	}
	
	public void SetCongruency(Vector3 vCongruency)
	{
		this.vCongruency = vCongruency;
	}

	public void SetValues(Vector2 fValues)
	{
		fMinZ = fValues.x;
		fMaxZ = fValues.y;
	}
	
	void UpdateHandZPosition()
	{
		// Called before the manager null check, so a missing KinectManager throws here.
		long clientId = kinectManager.GetPrimaryUserID();
		int iRightHandIndex = kinectManager.GetJointIndex(KinectInterop.JointType.HandRight);
		
		if (kinectManager && kinectManager.IsInitialized()) 
		{
			KinectInterop.TrackingState handTrackingState = kinectManager.GetJointTrackingState(clientId, iRightHandIndex);
			if (handTrackingState == KinectInterop.TrackingState.Tracked) 
			{
				Vector3 vRightHandPositionKinectDepth = kinectManager.GetJointPosition(clientId, iRightHandIndex);

				fCurrZ = vRightHandPositionKinectDepth.z;
			}
		}
	}
	
	public override Vector3 GetPosition ()
	{
		if (fMinZ < 10000 && fMaxZ > -10000 && fMaxZ != fMinZ) 
		{
			// Nearer hand gives a larger value; with min 1.0, max 2.0 and current 1.25, invert is
			// 0.75. Equal bounds, as after the first calibration reading, keep the last position.
			float invert = (fMaxZ - fCurrZ) / (fMaxZ - fMinZ);
			vPosition = new Vector3 (invert, invert, 0);
		}

		return vPosition;
	}

	public void CalibrateHand()
	{
		long clientId = kinectManager.GetPrimaryUserID();
		int iRightHandIndex = kinectManager.GetJointIndex(KinectInterop.JointType.HandRight);
		
		if (kinectManager && kinectManager.IsInitialized()) 
		{
			KinectInterop.TrackingState handTrackingState = kinectManager.GetJointTrackingState(clientId, iRightHandIndex);
			if (handTrackingState == KinectInterop.TrackingState.Tracked) 
			{
				// Only widens the range, so a single stray reading stays in the bounds until new
				// values are set.
				if (fCurrZ < fMinZ) 
				{
					fMinZ = fCurrZ;
				}

				if (fCurrZ > fMaxZ) 
				{
					fMaxZ = fCurrZ;
				}
			}
		}
	}
	
	protected override void CheckCongruency()
	{
		// This object's x,y should match the hand's onscreen position. Find the z coord by casting a ray.
		
		// Select an object 1000 in front of the camera and push in
		bool isCongruent = false;
		
		Vector3 vDragonWorldPos = InteractionManager.Instance.GetRightHandScreenPos ();

		vDragonWorldPos.z = 10;
		vDragonWorldPos = Camera.main.ViewportToWorldPoint(vDragonWorldPos);
		tHand.transform.position = vDragonWorldPos;	// Always move the hand so we can check if it overlaps with the congruency
		
		Vector3 pos = tHand.transform.position;
		pos.z = 0;
		
		Ray ray = new Ray(pos, new Vector3(0, 0, 1000));
		Debug.DrawRay(ray.origin, ray.direction*1000, Color.red);
		
		RaycastHit hit;
		// As in the base class, the ray sees only the congruent layer.
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, congruentLayer)) 
		{
			if (tCongruency == hit.transform) 
			{
				isCongruent = true;
			}
		}
		
		if (isCongruent == false) 
		{
			tCongruency.gameObject.GetComponent<Renderer>().enabled = true;
			tHand.gameObject.SetActive(true);
		} 
		else if (bAlwaysShowZones == false) 
		{
			tCongruency.gameObject.GetComponent<Renderer>().enabled = false;
			tHand.gameObject.SetActive(false);
		}
		else
		{
			tCongruency.gameObject.GetComponent<Renderer>().enabled = true;
			tHand.gameObject.SetActive(true);
		}
		
		bIsCongruent = isCongruent;
	}
}
