/*
 * At start, removes the colliders of objects tagged SemColisao and turns those tagged
 * ColisaoTrigger into triggers, which detect overlap without blocking.
 */
using UnityEngine;

[System.Serializable]
public class SemColisao : MonoBehaviour {
	
	public void Start () {
		
		GameObject[] objs;
		
		objs = GameObject.FindGameObjectsWithTag("SemColisao");	
		foreach(GameObject obj in objs) {
			Destroy(obj.collider);
		}
		
		objs = GameObject.FindGameObjectsWithTag("ColisaoTrigger");	
		foreach(GameObject obj in objs) {
			obj.collider.isTrigger = true;
		}

	}
	
	public void Main () {
		
	}
	
}
