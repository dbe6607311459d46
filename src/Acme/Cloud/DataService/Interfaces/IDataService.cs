/*
 * Declares the game's key-value store of saves: typed getters with a fallback value, matching
 * setters, a presence check and deletion per key, and Save to persist the store.
 */
namespace Acme.Cloud.DataService.Interfaces
{
    /// <summary>A key-value store of the game's saves.</summary>
    public interface IDataService
    {
        bool Has(string key);
        void Delete(string key);
        void Save();
        string GetString(string key, string defaultValue = "");
        void SetString(string key, string value);
        int GetInt(string key, int defaultValue = 0);
        void SetInt(string key, int value);
        bool GetBool(string key, bool defaultValue = false);
        void SetBool(string key, bool value);
        T GetObject<T>(string key);
        void SetObject<T>(string key, T value);
    }
}
