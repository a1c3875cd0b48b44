/*
 * Scrolls a row of sections along x while the level runs, wrapping each one back so the row loops
 * endlessly.
 */
using System;
using UnityEngine;
 
public class LL_MovingObject : MonoBehaviour{
	
	[Serializable]
	public class Section{
		public Transform section;
		public float startX;
	}
	
	public Section[] sections;
	
	/// <summary>
	/// Static, so every instance shares one lookup, found by scene path if unset.
	/// </summary>
	public static LightningLevel level;
	
	public float startScrollRate;
	public float scrollRate = 1.0f;
	
	void Awake() {
		startScrollRate = scrollRate;
	}
	void Start () {
		if(level==null){
			level = GameObject.Find("Game/LightningScene").GetComponent<LightningLevel>();
		}
		
		for(int i=0; i<sections.Length; i++){
			sections[i].startX = sections[i].section.position.x;
		}
	}
	
	void Update () {
		if(!level.isRunning){
			return;
		}
		int replaceSection = -1;
		// The last section is never moved, and index 2's startX is the wrap point, so at least
		// three sections are needed.
		for(int i=0; i<sections.Length-1; i++){
			float x = sections[i].section.position.x + (scrollRate*Time.deltaTime);
			
			// A section that passes sections[2].startX jumps back to sections[0].startX and has
			// its trees reset.
			if(x>sections[2].startX){
				x = sections[0].startX;
				level.ResetTrees(sections[i].section);
				
				replaceSection = i;
			}
			
			Vector3 pos = new Vector3(x, sections[i].section.position.y, sections[i].section.position.z);
			
			sections[i].section.position = pos;
		}
		
		if(replaceSection!=-1){
			int repIndex = replaceSection+1;
			if(repIndex>=sections.Length-1)repIndex = 0;
			Section repSection = sections[repIndex];
			// The wrapped section is then shifted by the next section's distance from
			// sections[1].startX so it lines up with it.
			float dist2Move = repSection.section.position.x - sections[1].startX;
			
			Debug.Log("res " + replaceSection);
			sections[replaceSection].section.position += new Vector3(dist2Move, 0, 0);
		}
		
		
	}
}
