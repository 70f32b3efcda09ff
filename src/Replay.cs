/*
 * Plays a recorded ReplayObject array back onto the body and four wheel transforms, interpolating
 * between samples. FixedUpdate turns elapsed replay time into a fractional sample index. It only
 * acts while Globais.replay is true. StartReplay sets that flag and rewinds; StopReplay clears it
 * and parks the transforms at the origin. SetReplay swaps the data without restarting playback.
 */
using UnityEngine;

[System.Serializable]
public class Replay : MonoBehaviour {
	
	private ReplayObject[] transformArray;
	private float currentInterval; //Determina intervalo da posição
	private float timeleft; //Controla o intervalo da posição
	private float replayTime;
	private ReplayObject previous;
	private ReplayObject next;

	private float index;
	private float sec;
	
	// car
	public Transform body;
	public Transform wheelFL;
	public Transform wheelFR;
	public Transform wheelBL;
	public Transform wheelBR;
	
	public void Start (){
		StopReplay();
	}
	
	public void FixedUpdate () {
		
		// For example, replayTime 0.25 with interval 0.1 gives index 2.5, which blends samples 2
		// and 3 halfway. Before SetReplay, 0/0 is NaN, so the test below fails and nothing plays.
		index = replayTime / currentInterval;
		
		// Once index passes the last sample, updates stop and the car stays at its final pose.
		if(Globais.replay && transformArray != null && index <= transformArray.Length - 1) {
			previous = transformArray[(int)Mathf.Floor(index)];
			next = transformArray[(int)Mathf.Ceil(index)];
			
			sec = index - Mathf.Floor(index);
			body.position = Vector3.Lerp(previous.p, next.p, sec);
			body.rotation = Quaternion.Lerp(previous.r, next.r, sec);
			
			wheelFL.position = Vector3.Lerp(previous.pFL, next.pFL, sec);
			wheelFL.rotation = Quaternion.Lerp(previous.rFL, next.rFL, sec);
			
			wheelFR.position = Vector3.Lerp(previous.pFR, next.pFR, sec);
			wheelFR.rotation = Quaternion.Lerp(previous.rFR, next.rFR, sec);
			
			wheelBL.position = Vector3.Lerp(previous.pBL, next.pBL, sec);
			wheelBL.rotation = Quaternion.Lerp(previous.rBL, next.rBL, sec);
			
			wheelBR.position = Vector3.Lerp(previous.pBR, next.pBR, sec);
			wheelBR.rotation = Quaternion.Lerp(previous.rBR, next.rBR, sec);

		    // Time advances only while playing, so a stopped replay does not drift.
		    replayTime += Time.deltaTime;
		}
	}
	
	public void SetReplay (ReplayObject[] a, float i) {
		transformArray = a; //a: Array de transformações do carro (posição)
    	currentInterval = i; //i: Cada quanto está armazenando os transforms
	}
	
	
	public void StartReplay () {
		
		Globais.replay = true;
    	replayTime = 0;
	}
	
	
	
	public void StopReplay () {
		Globais.replay = false;
		
		// Parking at the origin with no rotation puts the ghost out of the way.
		body.transform.position = Vector3.zero;
  		body.transform.rotation = Quaternion.identity;
  		
  		wheelFL.transform.position = Vector3.zero;
  		wheelFL.transform.rotation = Quaternion.identity;
  		
  		wheelFR.transform.position = Vector3.zero;
  		wheelFR.transform.rotation = Quaternion.identity;
  		
  		wheelBL.transform.position = Vector3.zero;
  		wheelBL.transform.rotation = Quaternion.identity;
  		
  		wheelBR.transform.position = Vector3.zero;
  		wheelBR.transform.rotation = Quaternion.identity;
	}

	public void Main () {
		
	}
	
}
