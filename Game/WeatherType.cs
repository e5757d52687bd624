// The sky weather.
public enum WeatherType { Sun, Rain, Snow }
