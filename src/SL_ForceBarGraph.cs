/*
 * Draws a force value as a bar. The whole part picks how many electron dots show and which bar
 * texture is used, and the fractional part, inverted, sets the bar's alpha cutoff. In debug mode,
 * the mouse's horizontal screen position drives the value from 0 to 1.
 */
using UnityEngine;

public class SL_ForceBarGraph : MonoBehaviour {

	public GameObject barGraph;
    public GameObject rearBarGraph;
	public Texture2D[] barTextures;
    public Transform[] electronDots;
	public bool debug;
	public float debugVal;
    
	// Use this for initialization
	void Start () {
		SetGraph(0.0f);
        for (int i = 0; i < electronDots.Length; i++)
        {
            if (electronDots[i] != null)
                electronDots[i].gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update () {
		if (debug) {
			SetGraph(Mathf.InverseLerp(0, Screen.width, Input.mousePosition.x));
		}
	}

	public void SetGraph(float val) {
		debugVal = val;
		// Example: 2.3 turns on dots 0 and 1, uses texture 2 in front and texture 1 behind, and
		// sets the cutoff to 0.7. A negative value shows no dots, uses texture 0 and hides the
		// rear bar.
		int eCount = (int)Mathf.Floor (val);
		val -= eCount;
		val = 1-val;

        for (int i = 0; i < electronDots.Length; i++)
        {
            if (electronDots[i] != null)
                electronDots[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < eCount; i++)
        {
            if(i < electronDots.Length && electronDots[i] != null)
                electronDots[i].gameObject.SetActive(true);
        }

        if (barTextures.Length > 0)
        {
            eCount = Mathf.Clamp(eCount, 0, barTextures.Length - 1);
            barGraph.GetComponent<Renderer>().material.mainTexture = barTextures[eCount];
            if (rearBarGraph != null)
            {
                if (eCount >= 1)
                {
                    rearBarGraph.SetActive(true);
                    rearBarGraph.GetComponent<Renderer>().material.mainTexture = barTextures[eCount - 1];
                }
                else
                {
                    rearBarGraph.SetActive(false);
                }
            }
        }

		barGraph.GetComponent<Renderer>().material.SetFloat("_Cutoff", Mathf.Clamp(val, 0.01f, 1.0f));
	}
}
