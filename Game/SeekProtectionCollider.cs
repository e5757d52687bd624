/*
 * Forwards every hit and bomb on this collider to the linked SeekProtection, so they all draw on
 * its single health. Name and id stay null.
 */
using UnityEngine;

public class SeekProtectionCollider : MonoBehaviour , Colisionable{
	public SeekProtection protection;
	
	public void gotHit(float power){
		protection.gotHit(power);
	}
	public void gotHit(float power,string where){
		protection.gotHit(power,where);
	}
	
	public void gotBombed(string byWho,float damage){
		protection.gotBombed(byWho,damage);
	}
	public string getName(){
		return null;
	}	
	public string getId(){
		return null;
	}
}
