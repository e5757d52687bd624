// The airplane models; each value is the model's idaviones (the hangar's and the server's plane id).
public enum AirplaneType {
	Unknown = -1, AircoDH2 = 0, AlbatrosD3 = 1, FokkerE3 = 2, SpadXIII = 3, NieuportXVII = 4, AlbatrosD5 = 5, PfalzD3 = 6,
	/// <summary>
	/// Sopwith1 is another name for AircoDH2: both are plane id 0.
	/// </summary>
	NieuportXI = 7, SE5A = 8, FokkerDR1 = 9, Tripehound = 10, FokkerDVII = 11, FokkerD8 = 12, Sopwith1 = AircoDH2, SopwithCamel = 41
}
