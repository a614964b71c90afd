/*
 * Loops a 2D light's intensity along a curve.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class Torch : MonoBehaviour
{
    [SerializeField] private AnimationCurve _torchIntensity;
    [SerializeField] private Light2D _light2D;

    private void Update()
    {
        // Time wraps at the last key's time: with that key at 2 s, time 5.5 reads 1.5.
        _light2D.intensity = _torchIntensity.Evaluate(Mathf.Repeat(Time.time, _torchIntensity[_torchIntensity.length - 1].time));
    }
}
