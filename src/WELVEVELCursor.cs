using UnityEngine;

/// <summary>
/// A user's on-screen cursor; its renderer shows the open or the closed texture for its state.
/// </summary>
public class WELVEVELCursor : MonoBehaviour
{
    public enum CursorState { Open, Closed }

    public Texture2D openTexture;
    public Texture2D closedTexture;
    public float transition;

    private CursorState _cursorState;

    public CursorState cursorState
    {
        get { return _cursorState; }
        set
        {
            _cursorState = value;
            GetComponent<Renderer>().material.mainTexture = value == CursorState.Open ? openTexture : closedTexture;
        }
    }

    public void SetTransition(float value)
    {
        transition = value;
    }
}
