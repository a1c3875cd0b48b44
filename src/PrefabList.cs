/*
 * Serializable class that declares no members, so its instances hold no data.
 */
using UnityEngine;

[System.Serializable]
public class PrefabList {
	
}
