// The explosion and smoke of an airplane.
using UnityEngine;

public class AirplaneExplosion : MonoBehaviour {
	public ParticleEmitter explosion;
	public ParticleEmitter smoke;
	/// <summary>
	/// exploded is set by either explosion but crashExploded only by ExplodeCrash; StopExplode
	/// clears both flags.
	/// </summary>
	private bool exploded;
	private bool crashExploded;

	public bool IsExploded() {
		return exploded;
	}

	public bool IsCrashExploded() {
		return crashExploded;
	}

	public void ExplodeSmall() {
		exploded = true;
		Emit(explosion, true);
	}

	public void ExplodeCrash() {
		exploded = true;
		crashExploded = true;
		Emit(explosion, true);
		Emit(smoke, true);
	}

	public void BeginSmoke() {
		Emit(smoke, true);
	}

	public void StopSmoke() {
		Emit(smoke, false);
	}

	public void StopExplode() {
		exploded = false;
		crashExploded = false;
		Emit(explosion, false);
		Emit(smoke, false);
	}

	/// <summary>
	/// A missing emitter is skipped. Switching an emitter off also clears the particles already in
	/// flight, so stopped smoke disappears at once instead of fading out.
	/// </summary>
	private void Emit(ParticleEmitter pe, bool on) {
		if (pe == null) return;
		pe.emit = on;
		if (!on) pe.ClearParticles();
	}
}
