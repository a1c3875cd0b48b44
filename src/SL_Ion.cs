using UnityEngine;

public class SL_Ion : MonoBehaviour {

	public int numberOfPositives;
	public int numberOfNegatives;
	
	public TextMesh countText;
	public TextMesh countTextSign;

	public int charge{
		// Net charge in elementary units; positive when protons outnumber electrons.
		get{return numberOfPositives - numberOfNegatives;}
	}
	
	protected SL_Universe universe;
	public SL_Universe Universe
	{ 
		get { return universe; }
		// Leaving the old universe first keeps an ion listed in at most one universe. Setting the
		// universe it is already in changes nothing.
		set
		{    
			if (value == universe)
				return;
			SL_Universe oldUniverse = universe;
			universe = value;
			if (oldUniverse != null)
				oldUniverse.RemoveParticle(this);
			if (value != null)
				value.AddParticle (this);
		}
	}

	// An ion with no universe yet joins the SL_Universe on its parent.
	void Start () {
		if (universe == null) {
			SL_Universe u = transform.parent.gameObject.GetComponent<SL_Universe>();
			if (u != null)
				Universe = u;
		}
	}

	void OnDestroy() {
		if (universe != null) {
			this.Universe = null;
		}
	}

	// Update is called once per frame
	void Update () {
		UpdateChargeText (charge);
	}
	
	public void UpdateChargeText(){
		UpdateChargeText (charge);
	}

	public void UpdateChargeText(float meterValue)
	{
		if (countTextSign != null) {
			// Zero falls through to the minus sign, so a neutral ion reads as negative zero.
			countTextSign.text = "q =-";
			if(meterValue > 0) {
				countTextSign.text = "q =+";
			} else { 
				if(meterValue < 0) {
					countTextSign.text = "q =-";
				}
			}
		}

		if (countText != null) {
			countText.text = Mathf.Abs(meterValue).ToString ();
		}
	}
}
