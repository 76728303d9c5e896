// A platform's player-preferences store (Windows, PS4, Xbox), used through MultiplatformPlayerPrefs.
public interface IPlayerPrefs
{
	void DeleteAll();
	void DeleteKey(string key);
	float GetFloat(string key, float defaultValue = 0);
	int GetInt(string key, int defaultValue = 0);
	string GetString(string key, string defaultValue = "");
	bool HasKey(string key);
	void Save();
	void SetFloat(string key, float value);
	void SetInt(string key, int value);
	void SetString(string key, string value);
}
