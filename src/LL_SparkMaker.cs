using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;


public class LL_SparkMaker : MonoBehaviour{
	
	public SL_Universe universe;
	public SL_Ion cloud;
		
	public float localKMod = 0.0f;
	
	public float shimmerCutoff = 5.0f;
	public float sparkCutoff = 10.0f;
	
	public GameObject sparkPrefab;
		
	public bool bPauseSpark;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// While paused after a strike, no pair is checked, so only one spark fires per cooldown.
		if(bPauseSpark)return;
			
		foreach (SL_Ion ion in universe.particles){
			if(!bPauseSpark){
					
				CheckForSpark(cloud, ion);
			}
		}
	}
	
	/// <summary>
	/// Gets the F using the specified start.
	/// </summary>
	/// <returns>The F.</returns>
	/// <param name="start">Start.</param>
	/// <param name="target">Target.</param>
	public float GetF(SL_Ion start, SL_Ion target)
	{
		return GetF(start, target, true);
	}
	
	/// <summary>
	/// Gets the F using the specified ion1, ion2 and is2D.
	/// </summary>
	/// <returns>The F.</returns>
	/// <param name="ion1">Ion 1.</param>
	/// <param name="ion2">Ion 2.</param>
	/// <param name="is2D">If set to <c>true</c> is2 d.</param>
	public float GetF(SL_Ion ion1, SL_Ion ion2, bool is2D){
		if(ion1==null || ion2==null){
			return 0.0f;
		}
		Vector3 pos1 = ion1.transform.position;
		Vector3 pos2 = ion2.transform.position;
		
		if(is2D){
			pos1 = new Vector3(ion1.transform.position.x, ion1.transform.position.y, 0.0f);
			pos2 = new Vector3(ion2.transform.position.x, ion2.transform.position.y, 0.0f);
		}
		
		// Uses squared distance, giving an inverse-square force; coincident ions give sqrDistance
		// of 0 and an infinite or NaN result.
		float sqrDistance = Vector3.SqrMagnitude(pos2 - pos1);
		// Opposite charges give a negative F, so attraction is the negative side.
		return (Game.instance.kMod + localKMod)*(ion1.charge * ion2.charge / sqrDistance);
	}
	
	/// <summary>
	/// Checks for spark between the specified start and target.
	/// </summary>
	/// <returns>Always <c>false</c>.</returns>
	/// <param name="start">Start.</param>
	/// <param name="target">Target.</param>
	public bool CheckForSpark(SL_Ion start, SL_Ion target){
		// check F between clouds
		
		float f = GetF(start, target);
		
		// Sparks only when attraction exceeds sparkCutoff, e.g. cutoff 10 needs F below -10.
		if(f < -1*sparkCutoff){			
			BalanceCharges(start, target);
			
			GameObject spark = GameObject.Instantiate(sparkPrefab, Vector3.zero, Quaternion.identity);
			// f is negative here, so the scale shrinks as attraction grows; F -20 adds -2.1 to x
			// and y.
			spark.transform.localScale += new Vector3(0.0f + (0.1f*f - 0.1f), 0.0f + (0.1f*f - 0.1f), 0.0f);
			SL_Spark sparkScript = spark.GetComponent<SL_Spark>();
			sparkScript.startPoint = start.transform.position;
			sparkScript.endPoint = target.transform.position;
			
			// Both ions' parents get OnSpark, letting either a dragon or a tree react without
			// requiring a receiver.
			target.transform.parent.gameObject.SendMessage("OnSpark",SendMessageOptions.DontRequireReceiver);
			start.transform.parent.gameObject.SendMessage("OnSpark",SendMessageOptions.DontRequireReceiver);
			
			bPauseSpark = true;
			
			StartCoroutine(ReEnableSpark());
		}
		
		return false;
	}
	
	/// <summary>
	/// The camera effect is shown for 1.3 s, and the spark pause lifts at the same moment.
	/// </summary>
	private IEnumerator ReEnableSpark()
	{
		Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled=true;
		yield return new WaitForSeconds(1.3f);
		Camera.main.GetComponent<VignetteAndChromaticAberration>().enabled=false;
		bPauseSpark = false;
	}
	/// <summary>
	/// Updates the equation.
	/// </summary>
	/// <param name="ion1">Ion1.</param>
	/// <param name="ion2">Ion2.</param>
	public void UpdateEquation(SL_Ion ion1, SL_Ion ion2){
	}
	
	/// <summary>
	/// Balances the charges.
	/// </summary>
	/// <param name="ion1">Ion1.</param>
	/// <param name="ion2">Ion2.</param>
	public void BalanceCharges(SL_Ion ion1, SL_Ion ion2){
		// Moves one negative at a time from the lower-charged ion to the other until charges
		// differ by at most 1, e.g. 6 and -4 end at 1 and 1.
		while (Mathf.Abs(ion1.charge - ion2.charge) > 1){
			if(ion1.charge < ion2.charge){
				ion1.numberOfNegatives --;
				ion2.numberOfNegatives ++;
			}else{
				ion2.numberOfNegatives --;
				ion1.numberOfNegatives ++;
			}
		}
	}
}
