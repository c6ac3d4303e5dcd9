/*
 * Keeps its button non-interactable while the "main_screen" workflow is locked, subscribing to the
 * lock and unlock events in Start.
 */
using BaseData;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class InteracableSwitch : MonoBehaviour
{
  private Button _button;
  void Start() {
    _button = this.GetComponent<Button>();
    Workflow.OnLock("main_screen").AddListener(SetInteractableFalse);
    Workflow.OnUnlock("main_screen").AddListener(SetInteractableTrue);
  }
  
  /// <summary>
  /// Removes the same listeners so the events stop reaching a destroyed button.
  /// </summary>
  void OnDestroy() {
    Workflow.OnLock("main_screen").RemoveListener(SetInteractableFalse);
    Workflow.OnUnlock("main_screen").RemoveListener(SetInteractableTrue);
  }
  
  void SetInteractableTrue() {
    _button.interactable = true;
  }
  
  void SetInteractableFalse() {
    _button.interactable = false;
  }
}
