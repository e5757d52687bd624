// The interface of a vehicle's engine (PropellerManager, TankEngineManager, ParachuteMovement).
using UnityEngine;

public interface EngineManager {
	float rotor { get; set; }
	float acceleration { get; set; }
	bool dualGun { get; set; }
	/// <summary>
	/// These are read-only wheel and head transforms that each implementing vehicle exposes.
	/// </summary>
	Transform wheelFRp { get; }
	Transform wheelFLp { get; }
	Transform wheelBRp { get; }
	Transform wheelBLp { get; }
	Transform oculusHeadp { get; }
	void SetRotorSpeed(float r);
	float GetTrust(float airdensity, float speedSquared);
	float GetMaxPower();
	float GetManeuver();
	float GetWingAngle();
	int GunShoot();
	void FireBullet();
	/// <summary>
	/// These explosion and smoke calls have the same names as AirplaneExplosion's methods.
	/// </summary>
	void ExplodeSmall();
	void ExplodeCrash();
	void BeginSmoke();
	void StopSmoke();
	void StopExplode();
	void DisplayAirplane(bool show);
}
