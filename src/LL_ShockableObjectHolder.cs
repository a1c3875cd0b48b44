/*
 * Holds a table of scales and a level index starting at -1; no logic of its own.
 */
using UnityEngine;
 
public class LL_ShockableObjectHolder : MonoBehaviour{
	
	public float[] arrScales;
	public int iCurrentLevel = -1;
}
