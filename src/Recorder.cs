/*
 * Records the player's car as timed samples and manages the ghost lap that the player races
 * against. FixedUpdate appends one body-and-wheels sample every currentInterval seconds, but only
 * once ResetRecording has created the array. ResetRecording runs at each lap boundary: it closes
 * the lap just recorded, reports it, posts a new best time, promotes a faster lap to ghost, then
 * starts a fresh recording and restarts ghost playback. A ghost can also come from Globais in
 * Start or from a downloaded payload in ReplayCallback. ghostTime uses -1 for no ghost and -2 for
 * a download that is pending.
 */
using UnityEngine;

[System.Serializable]
public class Recorder : MonoBehaviour {

	/// <summary>
	/// Stays null until the first ResetRecording, so nothing is sampled before then.
	/// </summary>
	private UnityScript.Lang.Array transformArray = null;
	public float updateInterval = 0.1f;
	/// <summary>
	/// Spacing used by the recording in progress. It is copied from updateInterval at each reset,
	/// and updateInterval is overwritten by a loaded ghost, so new laps use the ghost's spacing.
	/// </summary>
	private float currentInterval;
	private float timeleft;
	public float totalTime;
	
	public Menu menu;
	
	// ghost
	public float timeLimit = 120f;
	
	/// <summary>
	/// Static, so it survives scene reloads. A value of -1 means no best lap yet.
	/// </summary>
	public static float bestTime = -1;
	public static float ghostTime = -1;

	private ReplayObject sample;

	private float index;
	private float sec;
	
	// car
	public Transform body;
	public Transform wheelFL;
	public Transform wheelFR;
	public Transform wheelBL;
	public Transform wheelBR;
	
	public Replay replay = null;
	/// <summary>
	/// Stays false until the first ResetRecording, so the first call only starts recording and
	/// reports no lap.
	/// </summary>
	private bool ghost = false;
	
	public void Start () {
		Globais.turbo = Globais.turboMax;
		if(Globais.ghostReplay != null && Globais.ghostReplay.Length > 0)
		  SetGhost(Globais.ghostScore, Globais.ghostReplay, Globais.ghostInterval);
		  
		 menu.MelhorVolta(bestTime);
	}
	
	public void WaitForGhost() {
		// The value -2 stops ResetRecording from replacing the ghost while a download is pending.
		ghostTime = -2; // waiting for ghost
		replay.StopReplay();
	}
	
	public void SetGhost(float score, ReplayObject[] ghostReplay, float ghostInterval) {
		ghostTime = score;
		
		// The best time is adopted only for the user's own ghost that has replay data.
		if(Globais.userName == Globais.ghostName && ghostReplay != null && ghostReplay.Length > 0)
			bestTime = ghostTime;
		
		if (ghostTime >= 0) {
			currentInterval = ghostInterval;
			updateInterval = currentInterval;
			replay.SetReplay(ghostReplay, currentInterval);
			menu.BaixouGhost(ghostTime);
		}
		else {
			menu.BaixouGhost(-1);
		}
	}
	
	// download score and replay file in a byte array
	public void ReplayCallback(byte[] res, string err) {
		ghostTime = -1; // the wait is over; only a good payload sets a ghost
		if(err != null)
			Debug.Log("ERROR: " + err);
		else {
			// The first 8 bytes are two floats, ghost time then interval; anything after them is
			// the replay itself. Shorter payloads leave no ghost.
			if(res.Length >= 8) {
			
				byte[] scoreBuffer = new byte[4];
				byte[] intervalBuffer = new byte[4];
				
				// For example, a 408-byte payload gives the two header floats, then 400 bytes
				// handed to ReplaySerializer from offset 8.
				System.IO.MemoryStream m = new System.IO.MemoryStream(res, 0, 8);
				m.Read(scoreBuffer, 0, 4);
				m.Read(intervalBuffer, 0, 4);
			
				ghostTime = System.BitConverter.ToSingle(scoreBuffer, 0);
				if(Globais.userName == Globais.ghostName && res.Length > 8)
					bestTime = ghostTime;
				
				currentInterval = System.BitConverter.ToSingle(intervalBuffer, 0);
				updateInterval = currentInterval;
				replay.SetReplay(ReplaySerializer.ReplayObjectArrayFromByteArray(res, 8, res.Length - 8), currentInterval);
		  		
		  	}
	  	}
	}	

	public void FixedUpdate () {
		if(transformArray != null) {
			timeleft -= Time.deltaTime;
			totalTime += Time.deltaTime;
			// totalTime keeps counting past timeLimit, but sampling stops there. At 0.1 s spacing
			// that caps a lap at about 1200 samples.
			if(timeleft <= 0 && totalTime <= timeLimit) {
				
				sample = new ReplayObject();
				sample.Assign(body.position,
							body.rotation,
							wheelFL.position,
							wheelFL.rotation,
							wheelFR.position,
							wheelFR.rotation,
							wheelBL.position,
							wheelBL.rotation,
							wheelBR.position,
							wheelBR.rotation);
				
				transformArray.Add(sample);
				timeleft = currentInterval;
			}
		}
	}
	
	// save score in server
	public void AddScoreCallback(string resultado, string erro) {
		// The first ';'-separated field must be an integer; otherwise ToInt32 throws.
		if(erro == null && resultado.Length > 0)
			menu.RegistrouVolta(System.Convert.ToInt32(resultado.Split(';')[0], System.Globalization.CultureInfo.InvariantCulture));
	}

    // gravação do melhor
	public void ResetRecording () {
		Globais.turbo = Globais.turboMax;
		timeleft = 0;
		// Zeroing timeleft forces FixedUpdate to take one last sample at the finish pose, and it
		// also adds one more deltaTime to totalTime.
		FixedUpdate();

		if(ghost) {

			menu.TerminouVolta(totalTime);

			if(bestTime == -1 || totalTime < bestTime) {
				bestTime = totalTime;

				// The score is posted only when a ServerConnection component sits on this object.
				if(this.GetComponent("ServerConnection") != null) {
					ReplayObject[] arrayInterno = (ReplayObject[])transformArray.ToBuiltin(typeof(ReplayObject));
					StartCoroutine(ServerConnection.PostScore(Globais.userName, bestTime, arrayInterno, currentInterval, Track.dir, AddScoreCallback));
					menu.MelhorVolta(bestTime);
				}
			}
			// The lap becomes the ghost if there is none or it is faster, but never while a
			// download is waiting.
			if((ghostTime == -1 || totalTime < ghostTime) && ghostTime != -2) {
				ReplayObject[] arrayInterno2 = (ReplayObject[])transformArray.ToBuiltin(typeof(ReplayObject));
				replay.SetReplay(arrayInterno2, currentInterval);
				
				ghostTime = totalTime;
				
				// Stored in Globais so that Start can restore the ghost after a scene reload.
				Globais.ghostName = Globais.userName;
				Globais.ghostReplay = arrayInterno2;
				Globais.ghostInterval = currentInterval;
				Globais.ghostScore = ghostTime;
				
				menu.BaixouGhost(totalTime);
			}
		}
		
		currentInterval = updateInterval;
		
		transformArray = new UnityScript.Lang.Array();
		
		timeleft = 0;
		totalTime = 0;
		
		if(replay != null)
			ghost = true;
	      	
		// Ghost playback rewinds together with the new lap.
		replay.StartReplay();
	}

	public void Main () {
		
	}
        
}
