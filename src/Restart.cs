/*
 * A component with no behaviour; its only method is empty.
 */
using UnityEngine;

[System.Serializable]
public class Restart : MonoBehaviour {

	public void Main () {

	}

}
