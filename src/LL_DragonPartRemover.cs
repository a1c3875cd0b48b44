using UnityEngine;
 
public class LL_DragonPartRemover : MonoBehaviour{
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Takes no arguments and is not called here; suited to an animation event or SendMessage.
	/// </summary>
	void RemoveMe(){
		gameObject.SetActive(false);
	}
}
