namespace Acme.Localization.Interfaces
{
    /// <summary>The game's strings in the current language.</summary>
    public interface ILocalization
    {
        /// <summary>The current language (a name of the data's Languages, e.g. "English").</summary>
        string Language { get; }

        /// <summary>The text of the key, or the key itself when there is none.</summary>
        string Get(string key);

        /// <summary>The text of the key "domain.key".</summary>
        string Get(string domain, string key);

        /// <summary>The text of the key with the values put in its {0}, {1}, ... places.</summary>
        string GetText(string key, object[] values);
    }
}
