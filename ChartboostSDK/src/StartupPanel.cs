/*
 * Runs the startup screen as a coroutine. It loads the data tables, then restores player data from
 * the "save" PlayerPrefs string or starts fresh when that string is empty. After the delay, a
 * returning player goes straight to the Main scene. A new player is shown the faction choice
 * instead, and Choose stores that pick in useHorde before loading Main.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameKit.Base;

public class StartupPanel : MonoBehaviour
{
    public GameObject title;
    public GameObject choose;
    public Text label;
    public Text hordeLabel;
    public Text allianceLabel;
    public Button horde;
    public Button alliance;

    public float delay = 1f;

    IEnumerator Start()
    {
        ExcelReader.Load("Data");
        var savedata = PlayerPrefs.GetString("save", string.Empty);
        if (string.IsNullOrEmpty(savedata))
        {
            Singleton<PlayerData>.Instance.Init();
        }
        else
        {
            Singleton<PlayerData>.Instance.Load(savedata);
        }
        Singleton<AccountManager>.Instance.Init();
        // Labels are filled after the player data is loaded or initialised, so they use the
        // language value as it stands at that point.
        label.text = StringFormatEx.ToString(420032, PlayerData.language);
        hordeLabel.text = StringFormatEx.ToString(420031, PlayerData.language);
        allianceLabel.text = StringFormatEx.ToString(420030, PlayerData.language);

        // The choice stays hidden during the delay even for new players, so the title shows on its
        // own first.
        choose.SetActive(false);
        yield return new WaitForSeconds(delay);
        if (string.IsNullOrEmpty(savedata))
        {
            choose.SetActive(true);
        }
        else
        {
            SceneLoader.LoadScene("Main");
        }
    }

    public void Choose(bool tf)
    {
        Singleton<PlayerData>.Instance.useHorde = tf;
        SceneLoader.LoadScene("Main");
    }
}
