/*
 * Shows one Google sign-in state on the entrance screen when the scene starts, based on whether
 * the user is signed in to a social account.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class EntranceScene : Scene<EntranceViewModel>
{
    public GameObject googleManaged;
    public GameObject googleConnect;
    public GameObject googleConnected;
    public bool debugGoogleConnect;

    private System.Action m_ConnectCallback;

    void Start()
    {
        _showGoogle();
    }

    private void _showGoogle()
    {
        // Only one of the two objects is turned on here, and neither is turned off.
        if (!UserService.Instance.IsSignedInSocial())
        {
            googleConnect.SetActive(true);
        }
        else
        {
            googleConnected.SetActive(true);
        }
    }
}
