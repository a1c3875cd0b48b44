/*
 * Each frame, checks every ordered pair of ions in a universe for a Coulomb-style force and feeds
 * the equation display. When the force falls below the negative spark cutoff, it evens out the
 * pair's charges and spawns a spark between them. GetF also writes the display's distance term, so
 * each pair overwrites the display, and the values left after Update come from the last pair
 * visited.
 */
using UnityEngine;

public class SL_DistanceSpark : MonoBehaviour {

	public SL_Universe universe;
	public float shimmerCutoff = 5.0f;
	public float sparkCutoff = 10.0f;
    public SmallMeter FMeter;
	public float localKMod = 0;
	public GameObject sparkPrefab;
    public EquationBalancer EquationDisplay;

    public bool hideChargeNumbersOnBalance = true;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		// Each pair is visited in both orders, once with each ion as ionA.
		foreach (SL_Ion ionA in universe.particles) { 
			foreach (SL_Ion ionB in universe.particles) {
				if (ionA != ionB) {
                    EquationDisplay.E = GetF(ionA, ionB);
                    EquationDisplay.Q = Mathf.Abs(ionA.charge) / 2.0f;
                    EquationDisplay.Q2 = Mathf.Abs(ionB.charge) / 2.0f;
					CheckForSpark(ionA, ionB);
				}
			}
		}
	}

	public float GetF(SL_Ion start, SL_Ion target) {
		return GetF (start, target, true);
	}
	public float GetF(SL_Ion ion1, SL_Ion ion2, bool is2D){

		Vector3 position1 = ion1.transform.position;
		Vector3 position2 = ion2.transform.position;

		if (is2D) {
			position1 = new Vector3 (ion1.transform.position.x, ion1.transform.position.y, 0);
			position2 = new Vector3 (ion2.transform.position.x, ion2.transform.position.y, 0);
		}

		// Coincident ions give a squared distance of zero, so the division below yields an
		// infinite or NaN force.
		float sqrDistance = Vector3.SqrMagnitude(position2 - position1);

        EquationDisplay.R = sqrDistance / 700.0f;

		return (Game.instance.kMod + localKMod) * (( ion1.charge * ion2.charge ) / (sqrDistance));
	}

	public bool CheckForSpark(SL_Ion start, SL_Ion target){

		float force = GetF (start, target);

		// Example: with sparkCutoff 10, a force of -12 sparks and a force of -8 does not.
		if (force < sparkCutoff * -1) {

			BalanceCharges(start, target);

			

			GameObject spark = Instantiate (sparkPrefab, Vector3.zero, Quaternion.identity);

            if (Game.instance.sounds.zap != null)
            {
                AudioSource.PlayClipAtPoint(Game.instance.sounds.zap, Camera.main.transform.position, Game.instance.options.FXVolume);
            }
            SL_Spark sparkScript = spark.GetComponent<SL_Spark>();
			sparkScript.startPoint = start.transform.position;
            sparkScript.endPoint = target.transform.position;
            SendMessageUpwards("DoSuccess");
		}



		return false;
	}

    public void UpdateEquation(SL_Ion ion1, SL_Ion ion2)
    {
    }

	public void BalanceCharges(SL_Ion ion1, SL_Ion ion2){
        if (hideChargeNumbersOnBalance)
        {
            ion1.countText.gameObject.SetActive(false);
            ion1.countTextSign.gameObject.SetActive(false);
            ion2.countText.gameObject.SetActive(false);
            ion2.countTextSign.gameObject.SetActive(false);
        }

		// Moves one negative at a time to the more positive ion until the charges differ by at
		// most one. For example, +3 and -3 become +2/-2, then +1/-1, then 0/0. Afterwards the
		// product of the two charges is zero or positive.
		while ( Mathf.Abs(ion1.charge - ion2.charge) > 1 ) {
			if(ion1.charge < ion2.charge){
				ion1.numberOfNegatives -= 1;
				ion2.numberOfNegatives += 1;
			} else {
				ion2.numberOfNegatives -= 1;
				ion1.numberOfNegatives += 1;
			}
		}
	}

}
