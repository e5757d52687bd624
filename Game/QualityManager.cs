// The graphics quality: the levels the scenes read, kept in PlayerPrefs.
using UnityEngine;

/// <summary>
/// A lazily created singleton: the constructor reads saved values from PlayerPrefs once, the
/// setters change only memory, and SaveQuality writes them back.
/// </summary>
public class QualityManager {
	public enum ShadowType { None, Projector, Hard, Soft }
	public enum TerrainType { Simple, Detailed, Super }
	public enum SkyQuality { Good, Poor }

	public class QualityLevel {
		public ShadowType shadows;
		public TerrainType terrain;
		public SkyQuality sky;
		/// <summary>
		/// trees starts true and sky at Good, the first enum value; neither is loaded or saved.
		/// </summary>
		public bool detailedExplosions, clouds, trees = true, highQualityParticles;
		public int detailedWater;
	}

	private static QualityManager instance;
	public static QualityManager Instance {
		get {
			if (instance == null)
				instance = new QualityManager();
			return instance;
		}
	}

	public QualityLevel qualityLevel = new QualityLevel();

	QualityManager()
	{
		// Without saved values: projector shadows, detailed terrain, and explosions, clouds, water
		// and particles on.
		qualityLevel.shadows = (ShadowType)PlayerPrefs.GetInt("qualityShadows", (int)ShadowType.Projector);
		qualityLevel.terrain = (TerrainType)PlayerPrefs.GetInt("qualityTerrain", (int)TerrainType.Detailed);
		qualityLevel.detailedExplosions = PlayerPrefs.GetInt("qualityExplosions", 1) == 1;
		qualityLevel.clouds = PlayerPrefs.GetInt("qualityClouds", 1) == 1;
		qualityLevel.detailedWater = PlayerPrefs.GetInt("qualityWater", 1);
		qualityLevel.highQualityParticles = PlayerPrefs.GetInt("qualityParticles", 1) == 1;
	}

	/// <summary>
	/// Each setter picks one of two states, so a saved Hard or Soft shadow becomes Projector or
	/// None once SetShadow runs, and terrain becomes Detailed or Simple.
	/// </summary>
	public void SetShadow(bool on) { qualityLevel.shadows = on ? ShadowType.Projector : ShadowType.None; }
	public void SetDetailedTerrain(bool on) { qualityLevel.terrain = on ? TerrainType.Detailed : TerrainType.Simple; }
	public void SetDetailedExplosions(bool on) { qualityLevel.detailedExplosions = on; }
	public void SetClouds(bool on) { qualityLevel.clouds = on; }
	public void SetDetailedWater(bool on) { qualityLevel.detailedWater = on ? 1 : 0; }
	public void SetHighQualityParticles(bool on) { qualityLevel.highQualityParticles = on; }

	public void SaveQuality()
	{
		PlayerPrefs.SetInt("qualityShadows", (int)qualityLevel.shadows);
		PlayerPrefs.SetInt("qualityTerrain", (int)qualityLevel.terrain);
		PlayerPrefs.SetInt("qualityExplosions", qualityLevel.detailedExplosions ? 1 : 0);
		PlayerPrefs.SetInt("qualityClouds", qualityLevel.clouds ? 1 : 0);
		PlayerPrefs.SetInt("qualityWater", qualityLevel.detailedWater);
		PlayerPrefs.SetInt("qualityParticles", qualityLevel.highQualityParticles ? 1 : 0);
		// Writes PlayerPrefs to storage now rather than at quit.
		PlayerPrefs.Save();
	}
}
