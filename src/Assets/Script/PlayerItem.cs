/*
 * Fills a player row with the nickname: white when logged, red when not.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI playerName;

    public void SetPlayerName(string _playerName, bool logged)
    {
        playerName.text = _playerName;
        playerName.color = logged ? Color.white : Color.red;
    }
}
