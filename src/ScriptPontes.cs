/*
 * Rocks two bridges, Ponte01 and Ponte02, by writing the x component of their rotation quaternions
 * directly. FixedUpdate calls AtualizaPontes every 1/50 s. That method first advances a small
 * state machine and then moves ponte2's x toward inclinacaoPontes. ponte1 always mirrors ponte2
 * with the opposite sign.
 */
using UnityEngine;

[System.Serializable]
public class ScriptPontes : MonoBehaviour {

	
	private GameObject ponte1;
	private GameObject ponte2;
	private string targetPontes = "Sobe"; //"Desce" ou "Sobe"
	private float inclinacaoPontes = 0.06f; //0, 0.06f ou 0.12f
	private int velocidade = 30;
	
	private float currentInterval = (1.0f/(50f));
	/// <summary>
	/// Starting at -1 makes the first FixedUpdate update the bridges immediately.
	/// </summary>
	private float timeleft = -1;

	
    public void Start () {

    	ponte1 = GameObject.Find("Ponte01");
    	ponte2 = GameObject.Find("Ponte02");

    	Quaternion rotacao1 = ponte1.transform.rotation;
    	rotacao1.x = 0.01f;
    	ponte1.transform.rotation = rotacao1;

    	Quaternion rotacao2 = ponte2.transform.rotation;
    	rotacao2.x = 0.01f;
    	ponte2.transform.rotation = rotacao2;
	
	}
	public void FixedUpdate() {
		timeleft -= Time.deltaTime;
		if(timeleft <= 0) {
			AtualizaPontes();
			timeleft = currentInterval;
		}
	}
	
	
	
	public void AtualizaPontes () {

		// The targets cycle 0.06 then 0.12 going up (switching past 0.059 and 0.119), then 0.06
		// then 0 going down (switching below 0.069 and 0.001).
		if (targetPontes == "Sobe") {
		
			if (inclinacaoPontes == 0.06f) {
				if (ponte2.transform.rotation.x > 0.059f) {
					inclinacaoPontes = 0.12f;
				}
			}
			
			else if (inclinacaoPontes == 0.12f) {
				if (ponte2.transform.rotation.x > 0.119f) {
					targetPontes = "Desce";
					inclinacaoPontes = 0.06f;
				}
			}
		
		} else {
		
			if (inclinacaoPontes == 0.06f) {
				if (ponte2.transform.rotation.x < 0.069f) {
					inclinacaoPontes = 0;
				}
			}
			
			else if (inclinacaoPontes == 0) {
				if (ponte2.transform.rotation.x < 0.001f) {
					targetPontes = "Sobe";
					inclinacaoPontes = 0.06f;
				}
			}
		
		}
		
		if (inclinacaoPontes == 0.06f) {
			if (targetPontes == "Sobe") {
				Quaternion rotacao = ponte2.transform.rotation;
				// This reduces to x + timeScale·x/velocidade. For example, x 0.03 becomes 0.031.
				rotacao.x = ponte2.transform.rotation.x + Time.timeScale * (((inclinacaoPontes - (inclinacaoPontes - ponte2.transform.rotation.x)))/velocidade);
				ponte2.transform.rotation = rotacao;
			} else {
				Quaternion rotacao = ponte2.transform.rotation;
				// This reduces to x − timeScale·(0.12 − x)/velocidade. For example, x 0.12 becomes
				// 0.118.
				rotacao.x = ponte2.transform.rotation.x - Time.timeScale * (((inclinacaoPontes - (ponte2.transform.rotation.x - inclinacaoPontes)))/velocidade);
				ponte2.transform.rotation = rotacao;
			}
		} else {
			Quaternion rotacao = ponte2.transform.rotation;
			// Eases toward the target by 1/30 of the gap per step. For example, x 0.06 aiming at
			// 0.12 moves to 0.062.
			rotacao.x = ponte2.transform.rotation.x + Time.timeScale * (((inclinacaoPontes - ponte2.transform.rotation.x))/velocidade);
			ponte2.transform.rotation = rotacao;
		}
		
		Quaternion rotacaoPonte1 = ponte1.transform.rotation;
		rotacaoPonte1.x = -ponte2.transform.rotation.x;
		ponte1.transform.rotation = rotacaoPonte1;
	
	}

	public void Main () {
		
		
	
	}
	
}
