/*
 * Tumbles its object without stopping. Each frame, three sine-based rates, kept out of step by
 * random per-axis offsets, are added to an accumulated angle and turned into a rotation. Held
 * directions from player 0 push those rates, and Pause loads the MainMenu scene.
 */
using UnityEngine;
using Vo;
using Rewired;
using UnityEngine.SceneManagement;

public class Rotato : MonoBehaviour
{
    public float rotSpeed = 10;
    public float addSpeed = 10;

    Vector3 offset;
    
    Vector3 atAngle;

    void Awake()
    {
        // Starts turned 180 degrees about the forward axis.
        atAngle = new Vector3(0, 0, 180);
        offset.x = Random.Range(0f, 100f);
        offset.y = Random.Range(0f, 100f);
        offset.z = Random.Range(0f, 100f);
    }

    void Update()
    {
        Player player = ReInput.players.GetPlayer(0);
        Vector3 sineWaves = new Vector3(VoHelp.SinWave(Time.time + offset.x) * 2f - 1f, VoHelp.SinWave(Time.time + offset.y) * 2f - 1f, VoHelp.SinWave(Time.time + offset.z) * 2f - 1f);

        if (player.GetButton((int)InputAction.Up1))
        {
            sineWaves.y -= addSpeed;
        }
        else if (player.GetButton((int)InputAction.Down1))
        {
            sineWaves.y += addSpeed;
        }
        if (player.GetButton((int)InputAction.Right1))
        {
            sineWaves.x += addSpeed;
        }
        else if (player.GetButton((int)InputAction.Left1))
        {
            sineWaves.x -= addSpeed;
        }

        atAngle += sineWaves * rotSpeed * Time.deltaTime;


        // atAngle.x turns about the up axis and atAngle.y about the right axis. Left and Right
        // therefore spin the object around the vertical, while Up and Down tip it.
        transform.rotation = 
            Quaternion.AngleAxis(atAngle.z, Vector3.forward) *
            Quaternion.AngleAxis(atAngle.y, Vector3.right) *
            Quaternion.AngleAxis(atAngle.x, Vector3.up);

        if (player.GetButtonDown((int)InputAction.Pause1))        
        {         
            SceneManager.LoadScene("MainMenu");
        }
    }
}
