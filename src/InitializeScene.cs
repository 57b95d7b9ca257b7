/*
 * Loads the scene at build index 1 from Update, replacing this scene.
 */
using UnityEngine;
using Vo;
using UnityEngine.SceneManagement;
using Rewired;

using TMPro;

public class InitializeScene : MonoBehaviour
{
    void Awake()
    {
    }

    void Update()
    {
        SceneManager.LoadScene(1);
    }
}
