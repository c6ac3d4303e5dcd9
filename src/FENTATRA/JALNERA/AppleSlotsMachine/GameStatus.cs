namespace FENTATRA.JALNERA.AppleSlotsMachine
{
	// WaitForCoin: idle, taking stakes; Running: a spin is out or rendering (stakes locked).
	public enum GameStatus
	{
		WaitForCoin,
		Running
	}
}
