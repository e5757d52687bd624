// The interface of everything bullets and bombs can hit.
public interface Colisionable {
	string getName();
	string getId();
	void gotHit(float power);
	void gotHit(float power, string where);
	/// <summary>
	/// Bombs pass their playerId as byWho; online this is the dropper's user id.
	/// </summary>
	void gotBombed(string byWho, float damage);
}
