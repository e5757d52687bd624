// The game's own sky weather, written from its callers.
public enum WeatherType { Sun, Rain, Snow }
