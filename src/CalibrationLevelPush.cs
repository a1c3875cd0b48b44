/*
 * A calibration level that, when enabled, shows the tracking UI and help cards, marks itself
 * running and links a tree's shockable object and ion to this level. On each running frame it
 * moves the cloud through DragonLevel.Update and separates charge. In section 0 it also copies the
 * dragon's push values and congruency into static LightningLevel fields. A tracked user raising
 * the left hand above 0.95 on screen switches input to the left hand and advances past section 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class CalibrationLevelPush : DragonLevel
{
	public GameObject uiTrackingHolder;
	public Transform Dragon;
	private bool bGestureReg;
	private SL_Ion singleTreeION;

	
	void OnEnable(){
		uiTrackingHolder.gameObject.SetActive (true);
		if(interactiveHelpCards)
			interactiveHelpCards.gameObject.SetActive(true);
		this.isRunning = true;
		
		
		
		CheckForTrees();
	}
	
	void OnDisable(){
		if(uiTrackingHolder)
			uiTrackingHolder.gameObject.SetActive (false);
		this.isRunning = false;
		
		
		if(interactiveHelpCards)
			interactiveHelpCards.gameObject.SetActive(false);
		
	}
	
	// Use this for initialization
    void Start()
    {
        InitSettings();
    }
	
	
	public override void TreeHit ()
	{
		// Zeroes the tree ion's negatives on a hit; this is skipped when CheckForTrees found no
		// tree.
		if(this.singleTreeION){
			this.singleTreeION.numberOfNegatives = 0;
		}
		
	}
	
	
	public bool bPush = true;
	
	public override void Reset(){
		
		if(bPush){
			// Before each reset, the dragon's push values are set to 10000 and -10000.
			Dragon.GetComponent<MoveDragonPush>().SetValues(new Vector2(10000.0f, -10000.0f));
		}
		
		base.Reset();
		// Each reset replays the tutorial, which keeps isRunning and input off until every card is
		// done.
		StartCoroutine("InteractionHandler");
	}
	

	void Update(){
		base.Update();
		if (!this.isRunning)
			return;
		
		if (cloud )
		{
			CloudChargeSeparation();
		}



		
		//Do we have a push valued dragon?
		if(Game.instance.currentSection == 0){
			if(this.bPush){
				LightningLevel.bPush = true;
				LightningLevel.vPush = Dragon.GetComponent<MoveDragonPush>().GetValues();
				LightningLevel.vCongruency = Dragon.GetComponent<MoveDragonPush>().GetTempCongruency();

			} else {
				LightningLevel.bPush = false;
			}
		} 



		KinectManager manager = KinectManager.Instance;
        if (manager.IsInitialized() && manager.IsUserDetected())
        {
			if(InteractionManager.Instance.GetLeftHandScreenPos().y > .95f){
				
				WELVEVELInput.instance.mouseMode = false;
				WELVEVELInput.instance.bUseStaticHand = true;
				WELVEVELInput.instance.currentHand = WELVEVELInput.KinectUser.Hand.Left;
				if(Game.instance.currentSection == 0){
					Game.instance.NextSection();
				}
			}

        }
	}

	
	
	private void CheckForTrees(){
		Transform tpShockAbles = transform.Find("Background/ShockableObject");
		
		if(tpShockAbles){
			Transform tpUniverse = transform.Find("Universe");
			tpShockAbles.GetComponent<LL_DynamicShockableObject>().level = this;	
			
			this.singleTreeION = tpShockAbles.GetComponentInChildren<SL_Ion>();
			singleTreeION.Universe = tpUniverse.GetComponent<SL_Universe>();
		}
	}
}
