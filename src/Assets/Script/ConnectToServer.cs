/*
 * Connects to the Photon server using the typed username as nickname and ignores an empty name. It
 * loads the Lobby scene once the master server connection is up.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConnectToServer : MonoBehaviourPunCallbacks
{
    [SerializeField] private TMP_InputField usernameInput;
    [SerializeField] private TextMeshProUGUI buttonText;

    // Start is called before the first frame update
    private void Start()
    {
    }

    public void OnClickConnect()
    {
        if (string.IsNullOrEmpty(usernameInput.text)) return;

        PhotonNetwork.NickName = usernameInput.text;

        buttonText.text = "Connexion en cours...";
        // Connecting is asynchronous: OnConnectedToMaster fires when it completes.
        PhotonNetwork.ConnectUsingSettings();
    }

    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        SceneManager.LoadScene("Lobby");
    }
}
