// Stand-in for TextMeshPro's UI text (TMPro.TextMeshProUGUI): holds its text and colour; draws nothing.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : Component
	{
		public string text { get; set; }
		public Color color { get; set; } = new Color(1, 1, 1, 1);
	}
}
