using UnityEngine;
using System.Collections;

public class SL_DragIon : MonoBehaviour
{
    public bool isDraggable = true;
	public float returnSpeed = 0.8f;
	public Vector3 offset;
	public bool isDrag;
	public Vector3 startPosition;
	private Vector3 mousePosition;
	[HideInInspector]
	public CharacterController cc;


	// Use this for initialization
	void Start () {
		cc = gameObject.GetComponent<CharacterController> ();
        if (Game.instance.options.condition == ResearchCondition.Observational)
        {
            isDraggable = false;
        }

        isDrag = false;
    }

	void Awake()
	{
		cc = gameObject.GetComponent<CharacterController>();
		startPosition = transform.position;
	}

	// Update is called once per frame
	void Update () {
        if (!Game.instance.acceptInputs)
        {
            return;
        }
        mousePosition = WELVEVELInput.instance.users[0].worldPosition;
    }

	IEnumerator moveToMouse(){
		// Each frame while dragged. Keeps the ion on its starting depth plane so dragging works
		// only in screen space.
		while (isDrag) {
			Vector3 mouseOnPlane = new Vector3(mousePosition.x, mousePosition.y, startPosition.z);
			Vector3 flatPosition = new Vector3(this.transform.position.x, this.transform.position.y, startPosition.z);
			Vector3 direction = (mouseOnPlane + offset) - flatPosition;
			// Movement along y is discarded, so the drag only follows the pointer horizontally.
			direction.y = 0;
			cc.Move (direction);
			yield return null;
		}
	}

	IEnumerator returnToStart(){
		isDrag = false;

		// Steps returnSpeed toward the start (plus offset) on the start's depth plane each frame
		// while farther than one step there, then snaps exactly onto the start.
		while(((startPosition+offset) - new Vector3(this.transform.position.x, this.transform.position.y, startPosition.z)).sqrMagnitude > returnSpeed * returnSpeed){
			Vector3 flatPosition = new Vector3(this.transform.position.x, this.transform.position.y, startPosition.z);
			Vector3 moveDelta = ((startPosition+offset)-flatPosition).normalized;
			cc.Move(moveDelta * returnSpeed);
			yield return null;
		}

		this.transform.position = startPosition;
		yield return null;
	}

    public void OnMouseDown() {

        if (Game.instance.acceptInputs && isDraggable)
        {
            isDrag = true;
            // moveToMouse follows the pointer each frame until the ion is let go.
            StartCoroutine("moveToMouse");
        }
    }

    public void OnMouseUp() {
        isDrag = false;
        this.StopAllCoroutines();
        // Flattens back onto the start depth in case the controller moved the ion off its plane.
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, startPosition.z);
    }

	void OnCollisionEnter(Collision other){ 
		if(!isDrag){
			// Only return if you didn't run into a charged particle.
			if(other.gameObject.GetComponent<ChargedParticle>() == null)
			{
				this.StopAllCoroutines();
				isDrag = false;
				StartCoroutine("returnToStart");
			}
			else {
				// Two charged particles colliding both reset instead of returning, so neither one
				// drifts back alone.
				other.gameObject.BroadcastMessage("ResetPosition");
				this.BroadcastMessage("ResetPosition");
			}
		}
	}
}
