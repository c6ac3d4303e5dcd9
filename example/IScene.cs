// A scene the example can build: what the scene file would hold, its screen, its own commands.
public interface IScene
{
	void Build();
	void Show();
	bool Command(string[] words);
}
