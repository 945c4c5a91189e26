using UnityEngine;

//***********************************************************************
// CameraShake
// Shakes the camera it sits on: Shake(new Vector2(intensity, decay))
// moves it randomly by up to intensity, which falls by decay each frame,
// then puts it back where it was.
//***********************************************************************
public class CameraShake : MonoBehaviour
{
    private Vector3 _originalPosition;
    private float _intensity;
    private float _decay;

    public void Shake(Vector2 shake)
    {
        if (_intensity <= 0)
        {
            _originalPosition = transform.position;
        }
        _intensity = shake.x;
        _decay = shake.y;
    }

    void Update()
    {
        if (_intensity <= 0)
        {
            return;
        }

        _intensity -= _decay;
        if (_intensity > 0)
        {
            transform.position = _originalPosition + (Vector3)(Random.insideUnitCircle * _intensity);
        }
        else
        {
            transform.position = _originalPosition;
        }
    }
}
