/*
 * Acts on the main menu view's events. Start loads the scene named by startSceneName, quit closes
 * the application, settings does nothing, and each social value opens its own web link. OnEnable
 * also makes the view's button list the pending focus list, so it takes focus on the next confirm
 * or direction press. OnDisable removes the subscriptions but leaves the pending list set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vo;

public class GalnefenMainMenuViewController : MonoBehaviour
{
    public GalnefenMainMenuView view;
    public string startSceneName;

    public virtual void OnEnable() {
        ButtonList.pendingFocusList = view.buttonList;
        view.onClickStart += OnClickStart;
        view.onClickSettings += OnClickSettings;
        view.onClickQuit += OnClickQuit;
        view.onClickSocial += OnClickSocial;
    }

    public virtual void OnDisable() {
        view.onClickStart -= OnClickStart;
        view.onClickSettings -= OnClickSettings;
        view.onClickQuit -= OnClickQuit;
        view.onClickSocial -= OnClickSocial;
    }

    public virtual void OnClickStart() {
        SceneManager.LoadScene(startSceneName);
    }

    public virtual void OnClickSettings() {
    }

    public virtual void OnClickQuit() {
        Debug.Log("Quit");
        Application.Quit();
    }

    public virtual void OnClickSocial(SocialLink social) {
        switch (social) {
            case SocialLink.Twitter:
                Application.OpenURL("http://studio.example/twitter");
                break;
            case SocialLink.Discord:
                Application.OpenURL("http://studio.example/discord");
                break;
        }
    }
}
