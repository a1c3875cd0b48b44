/*
 * Moves a dragon either from the position reported by its MoveDragon component or, when not
 * controlled, by the base class's timed wandering, with Update choosing the mode each frame. In
 * controlled mode the input position is mapped onto the segment between the two control points and
 * eased into vCurrentPosition. A sideways wind drift that builds above the treeline is then added
 * before the transform is written.
 */
using UnityEngine;
 
public class LL_ControllableDragon : LL_Dragon{
 
	MoveDragon moveDragon;
	public bool isMovementControlled;
	
	public Vector2 [] minMaxControlPositions;
	public float fYTreelineHeight;
	public float fYTopWindHeight;
	public float fXWindMaxOffset;
	public float fXWindMaxIncrement;
	
	public Vector3 vWindOffset = Vector3.zero;
	public Vector3 vCurrentPosition = Vector3.zero;
	
	public bool bWind = true;
	
	void Start()
	{
		moveDragon = gameObject.GetComponent<MoveDragon>();
		moveDragon.dragon = this;
		// vCurrentPosition is the position without wind; the transform always gets this plus
		// vWindOffset.
		vCurrentPosition = transform.position;
	}
	
	void moveControlled () {
		if (!Game.instance.acceptInputs) return;
		
		
		if(!graphics.GetComponent<Animation>().isPlaying){
				graphics.GetComponent<Animation>().Play();
		}
		
		if(moveDragon!=null&&moveDragon.bIsCongruent)
		{
			Vector2 vAlteredPosition = CalculateDragonPosition(moveDragon.GetPosition());
			targetPosition = new Vector3(vAlteredPosition.x, vAlteredPosition.y, targetPosition.z);

			// Lerp by moveSpeed covers that fraction of the remaining distance each frame (0.3
			// means 30% closer per frame); a NaN result is discarded so the last good position
			// stays.
			Vector3 vTargetOffset = Vector3.Lerp(vCurrentPosition, targetPosition, moveSpeed);		
			if(!float.IsNaN(vTargetOffset.x)&&!float.IsNaN(vTargetOffset.y)&&!float.IsNaN(vTargetOffset.z))
				vCurrentPosition =  vTargetOffset;
		}
		
		if(bWind)CalculateWindOffset();
		transform.position = vCurrentPosition + vWindOffset;
	}
	
	
	void CalculateWindOffset()
	{
	
		// Reads last frame's transform height, wind included, to decide whether the wind blows.
		float f = transform.position.y;
	
		if(f > fYTreelineHeight)
		{
			float fx = f.Remap(fYTreelineHeight, fYTopWindHeight, 
			                     0, fXWindMaxIncrement);
								 
			fx*= Time.deltaTime;
			
			// The drift only grows in +x and is capped at fXWindMaxOffset.
			if(fx+vWindOffset.x>fXWindMaxOffset)
				vWindOffset = new Vector3(fXWindMaxOffset,0,0);
			else
				vWindOffset = vWindOffset+ new Vector3(fx,0,0);
				
		}
		else
		{
			// Below the treeline the drift decays by fXWindMaxIncrement per second and stops at
			// zero.
			if(vWindOffset.x>0)
			{
				vWindOffset = vWindOffset - new Vector3(Time.deltaTime*fXWindMaxIncrement,0,0);
			
				if(vWindOffset.x<0)
					vWindOffset = Vector3.zero;
			}
		}
		
	}
	
	public Vector2 CalculateDragonPosition(Vector3 screenPosition)
	{
		Vector2 minPosition = minMaxControlPositions[0];
		Vector2 maxPosition = minMaxControlPositions[1];
		
		float fBorderSizeYBottom = 0.1f;
		float fBorderSizeYTop = 0.75f;
		// Only the input band 0.1 to 0.75 counts: the height is clamped to it, then stretched to
		// 0..1, so 0.425 becomes 0.5.
		screenPosition.y = Mathf.Clamp(screenPosition.y, fBorderSizeYBottom, fBorderSizeYTop);
		screenPosition.y = screenPosition.y.Remap(fBorderSizeYBottom, fBorderSizeYTop, 0, 1);
		
		
		Vector2 transformOffset = new Vector2(1-screenPosition.x, screenPosition.y);
		// Both coordinates are interpolated from control point 0 to control point 1 by the
		// remapped height alone, so the dragon moves along that segment.
		return new Vector2(minPosition.x + ((maxPosition.x-minPosition.x)*transformOffset.y), minPosition.y + ((maxPosition.y-minPosition.y)*transformOffset.y));
				
	}
	
	void Update () {
		Debug.DrawLine( minMaxControlPositions[0], minMaxControlPositions[1]);
		if(isMovementControlled)
			moveControlled();
		else
			floatAround ();
	}
}
