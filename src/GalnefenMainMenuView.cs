/*
 * Turns clicks on five UI buttons into plain Action events for another component to handle.
 * Listeners are added in OnEnable and removed in OnDisable, so each enable adds one listener per
 * button and a disabled view stops reporting clicks. Both social buttons report through the single
 * onClickSocial event with a SocialLink value.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vo;

public class GalnefenMainMenuView : MonoBehaviour
{
    public Action onClickStart;
    public Action onClickSettings;
    public Action onClickQuit;
    public Action<SocialLink> onClickSocial;

    /// <summary>
    /// Not used here; the controller passes it to ButtonList.pendingFocusList.
    /// </summary>
    public ButtonList buttonList;
    public Button startButton;
    public Button settingsButton;
    public Button quitButton;
    public Button twitterButton;
    public Button discordButton;
     
    public virtual void OnEnable() {
        startButton.onClick.AddListener(OnClickStart);
        settingsButton.onClick.AddListener(OnClickSettings);
        quitButton.onClick.AddListener(OnClickQuit);
        twitterButton.onClick.AddListener(OnClickTwitter);
        discordButton.onClick.AddListener(OnClickDiscord);
    }

    public virtual void OnDisable() {
        startButton.onClick.RemoveListener(OnClickStart);
        settingsButton.onClick.RemoveListener(OnClickSettings);
        quitButton.onClick.RemoveListener(OnClickQuit);
        twitterButton.onClick.RemoveListener(OnClickTwitter);
        discordButton.onClick.RemoveListener(OnClickDiscord);
    }

    void OnClickStart() {
        onClickStart?.Invoke();
    }

    void OnClickSettings() {
        onClickSettings?.Invoke();
    }

    void OnClickQuit() {
        onClickQuit?.Invoke();
    }

    void OnClickTwitter() {
        onClickSocial?.Invoke(SocialLink.Twitter);
    }

    void OnClickDiscord() {
        onClickSocial?.Invoke(SocialLink.Discord);
    }
}
