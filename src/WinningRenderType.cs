/// <summary>
/// How Slots shows wins: winning symbols blink, or a frame shines at each winning position.
/// </summary>
public enum WinningRenderType {
	POPPING,
	SHINNING
}
