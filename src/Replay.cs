using UnityEngine;

/// <summary>
/// Plays back a recorded ReplayObject array by interpolating between samples spaced currentInterval
/// apart.
/// </summary>
[System.Serializable]
public class Replay : MonoBehaviour {
	
	private ReplayObject[] transformArray;
	private float currentInterval; //Determina intervalo da posição
	private float timeleft; //Controla o intervalo da posição
	private float replayTime;
	private ReplayObject aux1;
	private ReplayObject aux2;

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
		
		// With replayTime 0.25 and interval 0.1, index is 2.5: halfway between samples 2 and 3.
		index = replayTime / currentInterval;
		
		// Playback stops once index passes the last sample, so Ceil never reads past the array.
		if(Globais.replay && transformArray != null && index <= transformArray.Length - 1) {
			aux1 = transformArray[(int)Mathf.Floor(index)];
			aux2 = transformArray[(int)Mathf.Ceil(index)];
			
			sec = index - Mathf.Floor(index);
			body.position = Vector3.Lerp(aux1.p, aux2.p, sec);
			body.rotation = Quaternion.Lerp(aux1.r, aux2.r, sec);
			
			wheelFL.position = Vector3.Lerp(aux1.pFL, aux2.pFL, sec);
			wheelFL.rotation = Quaternion.Lerp(aux1.rFL, aux2.rFL, sec);
			
			wheelFR.position = Vector3.Lerp(aux1.pFR, aux2.pFR, sec);
			wheelFR.rotation = Quaternion.Lerp(aux1.rFR, aux2.rFR, sec);
			
			wheelBL.position = Vector3.Lerp(aux1.pBL, aux2.pBL, sec);
			wheelBL.rotation = Quaternion.Lerp(aux1.rBL, aux2.rBL, sec);
			
			wheelBR.position = Vector3.Lerp(aux1.pBR, aux2.pBR, sec);
			wheelBR.rotation = Quaternion.Lerp(aux1.rBR, aux2.rBR, sec);

		    try { replayTime += Time.deltaTime; } catch(System.Exception) { }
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
	
	
	
	/// <summary>
	/// Parks the ghost body and wheels at the origin while no replay runs.
	/// </summary>
	public void StopReplay () {
		Globais.replay = false;
		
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
