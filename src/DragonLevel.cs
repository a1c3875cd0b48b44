/*
 * Base level that moves a cloud with the first tracked user, builds cloud charge over time and
 * drives its animations, toggles wind from saved preferences, and runs a card-by-card tutorial.
 * Start loads the wind and bird settings, and Reset applies the wind setting before the base
 * reset. Update moves the cloud only while isRunning and game input are both on.
 * InteractionHandler clears both flags for the length of the help cards, so the cloud stays still
 * during the tutorial.
 */
using UnityEngine;
using System.Collections;


public class DragonLevel : Level
{
	public bool isRunning;
    public Transform cloud;
    public bool cloudSeparationPaused;
    public SL_Ion cloudChargePoint;
	public Animator cloudAnimation;
	public ParticleSystem cloudLightningParticles;
	private Animator cloudTextAnimation;
	protected float partialCharge;
    public float ChargeSeparationChargesPerSecond = 0.1f;
    protected float partialEarthCharge;
    protected SL_Ion[] allBackgroundIons;
	
	public SL_ForceBarGraph bargraph;
    public float maxCloudX=-35;
	public int cloudMax= -15;
	
	public GameObject interactiveHelpCards;
	public GameObject _PauseButton;
	public GameObject _PauseBackground;
	public bool bUseWind = true;
	public bool bUseBirds;
	
	public LL_Dragon dragon;
	
	public void Start() {
		InitSettings();
	}
	
	protected virtual void InitSettings() {
		
		// Any stored value other than 1, including a missing key, which PlayerPrefs reads as 0,
		// turns the option off.
		if(PlayerPrefs.GetInt("usewind") == 1)
			this.bUseWind = true;
		else
			this.bUseWind = false;
		
		
		if(PlayerPrefs.GetInt("usebirds") == 1)
			this.bUseBirds = true;
		else
			this.bUseBirds = false;
	
	}
	
	
	
	void OnDisable(){
		if (interactiveHelpCards)
			this.interactiveHelpCards.gameObject.SetActive(false);
	}
	

    public void Update(){	
        if(cloud && WELVEVELInput.instance != null && Game.instance.acceptInputs && this.isRunning)
        {
			WELVEVELInput.instance.HideCursor(false);
				
            Vector3 newCloudPos = WELVEVELInput.instance.users[0].worldPosition;
			
			// Clamps x to the range -150 to maxCloudX, while y is fixed at 70 and z follows the
			// user; e.g. a user at x = -10 with maxCloudX -35 puts the cloud at -35.
			newCloudPos.x = newCloudPos.x >maxCloudX ? maxCloudX: newCloudPos.x;
			newCloudPos.x = newCloudPos.x < -150.0f ? -150.0f : newCloudPos.x;
			
			newCloudPos.y = 70;
			
            cloud.position = newCloudPos;
            cloudSeparationPaused = false;
			
        }
    }

	
	
	private IEnumerator SetIdleStateAfterCharge(int iIdle){
		yield return new WaitForSeconds(0.5f);
		this.cloudTextAnimation.SetBool("bIncreaseCharge", false);
		Debug.Log("Setting idle state " + iIdle);
		this.cloudTextAnimation.SetInteger("IdleState", iIdle);

	}
	
	private TextMesh txtFloatCharge;
	public void CloudChargeSeparation()
    {
		
		// The text and animator lookups are cached on first use, keyed on the text reference;
		// ResetCloudAnimation fills the same cache.
		if(!this.txtFloatCharge){
			this.txtFloatCharge = cloudChargePoint.countText.transform.parent.FindChild("Charge_float").GetComponent<TextMesh>();
			this.cloudTextAnimation = cloud.FindChild("Charge").GetComponent<Animator>();
		}
		
		// Partial charge accrues only while the ion's charge is above cloudMax; at 0.1 per second,
		// one whole negative takes about ten seconds.
		if (cloudChargePoint.charge > cloudMax) partialCharge += ChargeSeparationChargesPerSecond * Time.deltaTime;
		
		// Past 1 the fraction wraps, e.g. 1.03 becomes 0.03, and one negative is added; half a
		// second later the text animator's idle state is set to the new count.
		if (partialCharge > 1f) {
			partialCharge = partialCharge % 1f;
			cloudChargePoint.numberOfNegatives++;

			
			//set the animation parameters
			this.cloudTextAnimation.SetBool("bIncreaseCharge", true);
			StartCoroutine( SetIdleStateAfterCharge(cloudChargePoint.numberOfNegatives) );
			
		}
		
		//update the value in the float counter
		this.txtFloatCharge.text = "." + this.partialCharge.ToString("f2").Substring(2);
		
		
		// Progress f is the ion charge as a share of cloudMax plus a fifth of the partial charge;
		// e.g. charge -9, cloudMax -15 and partial 0.5 give 0.6 + 0.1 = 0.7.
		float f = (float)cloudChargePoint.charge / cloudMax;
		f += partialCharge * 0.2f;
		cloudAnimation.SetBool ("isCharging", true);
		
		// Scaling by 1.7 puts the animation on its last frame once f reaches about 0.59; the clip
		// is set to that normalized time instead of playing on.
		float fCalc = f * 1.7f;
		if (fCalc > 1)
			fCalc = 1;
		
		cloudAnimation.Play ("Charge Separation", 0, fCalc);
		
		
		// Lightning particles are touched only past two thirds of f, at ten per second per unit of
		// f.
		if (cloudLightningParticles != null && f > 0.666f)
			cloudLightningParticles.emissionRate = f * 10;
		
    }
	
	
	#region Goggle Methods
	
	public virtual void AttemptMade(){
		
	}
	
	public virtual void TreeHit(){
		
	}
	
	public virtual void DragonHit(){
		
	}
	
	
	
	public virtual void ResetCloudAnimation(){
		
		if(!this.txtFloatCharge){
			this.txtFloatCharge = cloudChargePoint.countText.transform.parent.FindChild("Charge_float").GetComponent<TextMesh>();
			this.cloudTextAnimation = cloud.FindChild("Charge").GetComponent<Animator>();
		}
		
		this.partialCharge = 0;
		
		//update the value in the float counter
		this.txtFloatCharge.text = "." + this.partialCharge.ToString("f2").Substring(2);
		
		this.cloudTextAnimation.SetBool("bIncreaseCharge", false);
		this.cloudTextAnimation.SetInteger("IdleState", 0);
		this.cloudTextAnimation.Play ("charge idle 0",0, 0.0f);
		
		
		//reset the cloud
		this.cloudChargePoint.numberOfNegatives = 0;
		this.cloudAnimation.SetBool ("isCharging", false);
		
	
	}
	
	#endregion
	

	
	public override void Reset(){
		CheckWind();
		base.Reset();
	}
	
	
	
	protected void CheckWind(){
		
		//Check if we have a wind graphic
		GameObject goWind = GameObject.Find("Wind EFX");
		if(this.bUseWind){
			if(goWind){
				goWind.SetActive(true);
			}
			
			LL_ControllableDragon ctlDragon = this.dragon as LL_ControllableDragon;
			if(ctlDragon){
				ctlDragon.bWind = true;	
			}
			
		} else {
			if(goWind){
				goWind.SetActive(false);
			}
			
			LL_ControllableDragon ctlDragon = this.dragon as LL_ControllableDragon;
			if(ctlDragon){
				ctlDragon.bWind = false;	
			}
			
			
		}
		
		
	}

	

    #region GameTutorial
	
	public IEnumerator InteractionHandler(){
		// Both flags are cleared so that Update leaves the cloud still while ShowHelp runs.
		isRunning = false;
		Game.instance.acceptInputs = false;
		yield return StartCoroutine("ShowHelp");
		Game.instance.acceptInputs = true;	
		isRunning = true;
		
	}

    

    // Show the tutorial
    public IEnumerator ShowHelp() {
        if (!interactiveHelpCards) { yield return false; yield break; }
		
		this._PauseButton.SetActive(true);
		
        if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "LL_HelpStart", "");
		
		
		
		Game.instance.acceptInputs = false;
		
		this.interactiveHelpCards.SetActive(true);
		//Turn all the cards off
		for(int i = 0; i < this.interactiveHelpCards.transform.childCount; i++){
			interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);
		}

		//turn the cards on 
		for (int iCurrentCard = 0; iCurrentCard < interactiveHelpCards.transform.childCount; iCurrentCard++) {
			yield return StartCoroutine("ShowOneCard", iCurrentCard);
        }
            
		this.interactiveHelpCards.SetActive(false);
		Game.instance.acceptInputs = true;
		
		
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "LL_HelpEnd", "");
		
		yield return null;
		
    }
   
    public IEnumerator ShowOneCard(int cardToShow)
    {
        if (cardToShow < 0 || cardToShow >= interactiveHelpCards.transform.childCount)
        {
            yield return null;
            yield break;
        }

        Transform card = interactiveHelpCards.transform.GetChild(cardToShow);
        card.gameObject.SetActive(true);

        // Each card stays up for at least minTimeToShowHelp seconds and then until PageDown is
        // pressed; a press during that minimum wait does not count.
        yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);

        while (!Input.GetKeyDown(KeyCode.PageDown))
        {
            yield return null;
        }
        card.gameObject.SetActive(false);

    }
    #endregion
}
