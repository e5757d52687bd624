// The ground weather.
public enum TerrainWeatherType { Sun, Rain, Snow }
