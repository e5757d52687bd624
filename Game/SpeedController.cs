/*
 * Holds only a public UISlider reference and has no behaviour.
 */
using UnityEngine;

public class SpeedController : MonoBehaviour {
	
	public UISlider slider; 
}
