using UnityEngine; 

/// <summary>
/// Reloads the level when the wheels spin but the car body stays still for longer than
/// stuckTimeLimit.
/// </summary>
[System.Serializable]
public class RestartWhenStuck : MonoBehaviour { 

    public float stuckTimeLimit = 2.0f; 
    private float stuckTime = 0.0f; 
    private Component[] wheels;

    public void Update () { 
        //in update function check to see if the rigidbody is stuck 
        if(IsCarStuck()) { 
            //if stuck for more than 2 seconds (or an arbitrary stuck limit) call a function to reset the level 
            stuckTime += Time.deltaTime;
            if(stuckTime > stuckTimeLimit) { 
                ResetCar();
                stuckTime = 0.0f;
            }
        } else { //if not stuck reset the stuck timer 
            stuckTime = 0.0f; 
        }        
    } 

    public bool IsCarStuck() { 
        //to determine if the rigidbody has stuck we will use the car's velocity 
        if (!rigidbody.isKinematic) {

			float magnitude = 0;

			// perguntar aos wheels quanto cada um está girando, dessa forma, vamos ter um valor de velocidade angular
			// não zero quando forem freadas, por exemplo, numa subida íngreme
			for (int i = 0; i < wheels.Length; i++)
				magnitude += Mathf.Abs(((Wheel)wheels[i]).speed);
				
			// Divides by wheels.Length; no wheels gives 0/0, a NaN that fails the > 1 test, so the
			// car never counts as stuck.
			magnitude /= wheels.Length;
				
			// se a média da velocidade angular de cada roda for maior que 1 (não stopped), vai testar a velocidade do 
			// rigidbody (carro), assim sabemos se ele está realmente parado (na descida uma roda pode estar parada e 
			// aumentar a média, mas o rigidbody do carro, não estará parado, e ele se mexe mesmo com uma roda parada)
			
		   if(magnitude > 1) {
		   		// sqrMagnitude below 0.01 means speed below 0.1.
		   		return (rigidbody.velocity.sqrMagnitude < 0.01f); // velocidade menor que 0.1f
		   }
        }
        return false;
    } 

    public void ResetCar () { 
        // reseting the velocity to 0 then reloading the level 
        rigidbody.velocity = Vector3.zero;
        Application.LoadLevel("Prisma");
    }
    
	
	public void Main () {
		
	  // wheels is only filled here; IsCarStuck relies on this running first.
	  wheels = GetComponentsInChildren(typeof(Wheel));
	}
}
