/*
 * Plays a sprite-sheet flipbook. Start gives the renderer its own copy of the material, scaled to
 * one grid cell, and a coroutine steps to the next cell every 1/framesPerSecond seconds, wrapping
 * after rows*columns cells.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class AnimateTiledTexture : MonoBehaviour
{
	public int columns = 2;
	public int rows = 2; 
	public float framesPerSecond = 10f;
	public int index;
	private Material mat;
	
	void Start()
	{
		Vector2 size = new Vector2(1f/columns, 1f/rows);
		Renderer rend = gameObject.GetComponent<Renderer>();
		mat = new Material(rend.sharedMaterial);
		rend.material = mat;
		mat.SetTextureScale("_MainTex", size);
		
		StartCoroutine(updateTiling());
	}
	
	IEnumerator updateTiling()
	{
		while(true) {
			index++;
			if (index >= rows * columns)
			{
				index = 0;
			}
			// x is (index mod columns)/columns and y is (index/columns)/rows; for a 2x2 grid,
			// index 3 gives offset (0.5, 0.5).
			Vector2 offset = new Vector2((float)index/columns - index/columns, (float)(index/columns)/rows);
			mat.SetTextureOffset ("_MainTex", offset);
		
			yield return new WaitForSeconds(1f / framesPerSecond);
		}
	}
}
