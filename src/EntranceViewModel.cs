/*
 * Empty view model that EntranceScene takes as its type argument.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class EntranceViewModel : ViewModel
{
    public EntranceViewModel() {}
}
