/*
 * Keeps the Photon nickname and the saved username in step with the input field. A stored name is
 * restored at start; otherwise a zero-padded name from "Player 0000" to "Player 9999" is generated
 * and saved through the change handler.
 */
using Photon.Pun;
using UnityEngine;
using TMPro;

public class PlayerNameManager : MonoBehaviour
{
    public TMP_InputField usernameInput;

    private void Start()
    {
        if (PlayerPrefs.HasKey("username"))
        {
            usernameInput.text = PlayerPrefs.GetString("username");
            PhotonNetwork.NickName = PlayerPrefs.GetString("username");
        }
        else
        {
            usernameInput.text = "Player " + Random.Range(0, 10000).ToString("0000");
            OnUsernameInputValueChanged();
        }
    }

    public void OnUsernameInputValueChanged()
    {
        PhotonNetwork.NickName = usernameInput.text;
        PlayerPrefs.SetString("username", usernameInput.text);
    }
}
