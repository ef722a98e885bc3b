// Stand-in for DTools' localization manager (DTools.DLocalizationManager): reads the game's table from
// Resources/Data/Localization.json beside the program. Written from the game's calls.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace DTools {
    public class DLocalizationManager {
        private static DLocalizationManager m_instance;

        private readonly Dictionary<string, Dictionary<string, string>> table;

        /// <summary>Two letters from the system culture; "en" where the table lacks that language.</summary>
        public string language;

        public static DLocalizationManager Instance => m_instance ??= new DLocalizationManager();

        private DLocalizationManager() {
            string path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Data", "Localization.json");
            table = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path));
            language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            if (!table.ContainsKey(language)) language = "en";
        }

        /// <summary>The key itself where the table has no text for it.</summary>
        public string GetLocalText(string key) => table[language].TryGetValue(key, out string text) ? text : key;
    }
}
