using DG.Tweening;
using LitJson;

public static class LevelUp
{
	// Renderer of "spin_ok/level_up": a message box shows the new level; the flow goes on.
	public static Sequence RenderEvent(JsonData data)
	{
		Sequence seq = DOTween.Sequence();
		seq.AppendCallback(() => {
			MyMessageBox.Show(string.Format("{0} {1}", Helper.Text("level"), data["level"]), Helper.Text("level_up"));
		});
		return seq;
	}
}
