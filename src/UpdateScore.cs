using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lightning level's score: a dragon hit adds a point, a tree or bird hit takes one away. Each
/// change is shown in the Text on this object.
/// </summary>
public class UpdateScore : MonoBehaviour
{
    public int iCurrentScore;

    public void DragonHit()
    {
        iCurrentScore++;
        ShowScore();
    }

    public void TreeHit()
    {
        iCurrentScore--;
        ShowScore();
    }

    public void BirdHit()
    {
        iCurrentScore--;
        ShowScore();
    }

    public void Reset()
    {
        iCurrentScore = 0;
        ShowScore();
    }

    void ShowScore()
    {
        GetComponent<Text>().text = iCurrentScore.ToString();
    }
}
