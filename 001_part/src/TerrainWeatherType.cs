// The game's own ground weather, written from its callers.
public enum TerrainWeatherType { Sun, Rain, Snow }
