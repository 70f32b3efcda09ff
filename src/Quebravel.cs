/*
 * Turns scene props into physics bodies when the scene starts, grouping them by eleven tags. Each
 * tag gets the same steps: add a Rigidbody, set its mass from the matching public field, put it to
 * sleep, make its MeshCollider convex and assign the shared physicMaterial. Only the tag and the
 * mass field differ between the blocks. A new prop type therefore needs a new tag, a new mass
 * field and a copied block.
 */
using UnityEngine;

[System.Serializable]
public class Quebravel : MonoBehaviour {

	/// <summary>
	/// Assigned through sharedMaterial, so every converted collider points at this one asset.
	/// </summary>
	public PhysicMaterial physicMaterial;

	// Pesos dos objetos
	public float massaDaGrade = 1;
	/// <summary>
	/// Masses are relative Rigidbody masses. For example, a Pedra at 15 is fifteen times a Grade at
	/// 1, so the same impact moves it far less.
	/// </summary>
	public float massaDaCaixa = 3;
	public float massaDoCone = 2;
	public float massaDoCavalete = 3;
	public float massaDoOutdoor = 1;
	public float massaDaPlacaDirecao = 1;
	public float massaDaPlacaOutra = 1;
	public float massaDaPlacaRua = 1;
	public float massaDoSemaforo = 5;
	public float massaDaPedra = 15;
	public float massaDoPosteLuz = 5;
		
	
	
	public void Start () {
			
			// Every object carrying a tag must already have a MeshCollider. The cast below throws
			// if the collider is another type, and gives a null reference if there is no collider.
			GameObject[] objs = GameObject.FindGameObjectsWithTag("Grade");	
			foreach(GameObject obj in objs) {
				// The Rigidbody is added at runtime, so the props are static scenery in the editor
				// and only become dynamic once this Start runs.
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDaGrade;
				// Sleep keeps the body still until a collision or force wakes it, so props do not
				// fall or drift at load.
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
	        	
	        objs = GameObject.FindGameObjectsWithTag("Caixa");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDaCaixa;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
	        
	        objs = GameObject.FindGameObjectsWithTag("Cone");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDoCone;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
	        
	        objs = GameObject.FindGameObjectsWithTag("Cavalete");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDoCavalete;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
	        
	        objs = GameObject.FindGameObjectsWithTag("Outdoor");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDoOutdoor;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
	        
	        objs = GameObject.FindGameObjectsWithTag("PlacaDirecao");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDaPlacaDirecao;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
	        
	        objs = GameObject.FindGameObjectsWithTag("PlacaOutra");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDaPlacaOutra;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
	        
	        objs = GameObject.FindGameObjectsWithTag("PlacaRua");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDaPlacaRua;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
	        
	        objs = GameObject.FindGameObjectsWithTag("Semaforo");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDoSemaforo;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }	        
	        
	        // Pedra is the heaviest group at 15.
	        objs = GameObject.FindGameObjectsWithTag("Pedra");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDaPedra;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
	    
	        objs = GameObject.FindGameObjectsWithTag("PosteLuz");	
			foreach(GameObject obj in objs) {
				obj.AddComponent("Rigidbody");
				obj.rigidbody.mass = massaDoPosteLuz;
				obj.rigidbody.Sleep();
				((MeshCollider)obj.collider).convex = true;
				obj.collider.sharedMaterial = physicMaterial;
	        }
		
	}
	
	public void Main () {
		
	}
	
}
