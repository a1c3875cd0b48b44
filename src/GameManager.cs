using UnityEngine;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Global scale factor. Nothing in this class reads or changes it.
    /// </summary>
    public static float kModifier = 1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
