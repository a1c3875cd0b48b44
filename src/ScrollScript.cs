using UnityEngine;

public class ScrollScript : MonoBehaviour {

    private Material m;
    public float paralax = 4;
    public float speed = 1;
	// Use this for initialization
	void Start () {
        m = GetComponent<Renderer>().material;
	}
	
	// Update is called once per frame
	void Update () {
        // Scrolls left by speed/paralax texture widths per second. Speed 1 with paralax 4 gives
        // 0.25. Past -1 the offset wraps back by one width.
        m.mainTextureOffset -= new Vector2(speed * Time.smoothDeltaTime/paralax, 0);
        if (m.mainTextureOffset.x < -1)
        {
            m.mainTextureOffset += new Vector2(1, 0);
        }
	}

    public void GetTextureOffset()
    {

    }


}
