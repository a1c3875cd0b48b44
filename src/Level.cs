/*
 * Level tags a scene section with the research conditions it serves; Game skips sections whose
 * IsCondition fails and calls Reset after activating one, which stops this level's coroutines,
 * logs, and destroys children of Game's shared objectsToBeDeleted container.
 */
using UnityEngine;

public class Level : MonoBehaviour
{

    public ResearchCondition[] conditions;


    // Use this for initialization
    void Start()
    {

    }

    public virtual void GarbageCollection()
    {
        if (Game.instance != null)
        {
            foreach (Transform child in Game.instance.objectsToBeDeleted)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public virtual void Reset()
    {
		Debug.Log ("LevelReset: " + gameObject.name);

        StopAllCoroutines();
        if (WELVEVELData.instance != null)
            WELVEVELData.instance.Log(Game.instance.userID, "LevelReset", gameObject.name);
        
        GarbageCollection();
    }

    public bool IsCondition(ResearchCondition conditionToCheckFor)
    {
        // A null or empty conditions array matches no condition, so such a level is always
        // skipped; an All entry matches every condition.
        if (conditions != null && conditions.Length > 0)
        {
            for (int i = 0; i < conditions.Length; i++)
            {
                if (conditions[i] == ResearchCondition.All || conditions[i] == conditionToCheckFor)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
