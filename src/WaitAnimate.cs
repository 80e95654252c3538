/*
 * Sweeps the image's fill amount back and forth between 0 and 1, switching fillOrigin at each end
 * so the fill grows from one side and shrinks toward the other.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitAnimate : MonoBehaviour
{
    private float value;
    [SerializeField]
    private Image image;

    float vector = 1f;

    void Start()
    {
        image.fillOrigin = 0;
    }

    void Update()
    {
        // At rate 4 per second, each sweep takes 0.25 s.
        value += vector * Time.deltaTime * 4;

        if(value < 0 || value > 1)
        {
            value = Mathf.Clamp01(value);
            vector = -vector;
            // vector is only ever +1 or -1, so this comparison is exact.
            if (vector == 1)
                image.fillOrigin = 0;
            else
                image.fillOrigin = 1;
        }

        image.fillAmount = value;
    }

}
