using UnityEngine;

public class Spin : MonoBehaviour {

    public float spinRate = 360;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

        // Turns spinRate degrees per second around the world up axis, independent of frame rate.
        transform.Rotate(Vector3.up * spinRate * Time.deltaTime);

    }
}
