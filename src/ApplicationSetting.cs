/*
 * Caps the application's target frame rate at 60 when this object wakes.
 */
using UnityEngine;

public class ApplicationSetting : MonoBehaviour
{
    void Awake()
    {
        Application.targetFrameRate = 60;
    }
}
