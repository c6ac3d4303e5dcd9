using UnityEngine;

/// <summary>
/// Base of a scene controller: it holds the scene's view model.
/// </summary>
public class Scene<T> : MonoBehaviour where T : ViewModel, new()
{
	public T viewModel { get; } = new T();
}
