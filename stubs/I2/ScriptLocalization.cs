// Stand-in for I2 Localization: terms come from Resources/I2Languages.json ({"term": "text"}, English).
using System.Collections.Generic;
using System.Text.Json;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		static Dictionary<string, string> terms;

		/// <summary>
		/// Ignores the current language, unlike I2: one term table only.
		/// </summary>
		public static string Get(string Term)
		{
			if (terms == null) {
				var file = UnityEngine.Resources.Load<UnityEngine.TextAsset>("I2Languages");
				terms = file == null ? new Dictionary<string, string>()
					: JsonSerializer.Deserialize<Dictionary<string, string>>(file.text);
			}
			string text;
			return Term != null && terms.TryGetValue(Term, out text) ? text : "";
		}
	}
}
