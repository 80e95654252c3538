/*
 * Button that also plays the shared click sound whenever it is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Button Audio", 29)]
public class AudioButton : Button
{
    protected override void Start()
    {
        base.Start();
        this.onClick.AddListener(AudioManager.PlayClick);
    }
}
