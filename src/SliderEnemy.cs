/*
 * Moves an enemy in its local left direction at a random speed of 1 to 2 units per second while
 * the game runs. It fades in during the first 2 units, fades out after 10 and is destroyed after
 * 12. Touching any collider whose object name contains "Player" ends the round.
 */
using UnityEngine;

public class SliderEnemy : MonoBehaviour
{
    private float _speed;

    private float _minSpeed;
    private float _maxSpeed;
    private float _fadeSpeed;

    private float _movedDistance;

    private Vector3 _direction;

	// Use this for initialization
	void Start ()
    {
        _minSpeed = 1f;
        _maxSpeed = 2f;
        _fadeSpeed = 2f;

        _direction = Vector3.left;

        _speed = Random.Range(_minSpeed, _maxSpeed);
        // Alpha starts at 0 and rises by 2 per second, so even at the slowest speed the enemy is
        // fully visible after half a second, about 0.5 units.
        renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 0f);
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!Gamedata.Instance.IsRunning)
		{
			return;
		}

        if (_movedDistance < 2)
        {
            renderer.material.color += new Color(0f, 0f, 0f, _fadeSpeed * Time.deltaTime);
        }
        if (_movedDistance > 10)
        {
            renderer.material.color -= new Color(0f, 0f, 0f, _fadeSpeed * Time.deltaTime);
        }
        if (_movedDistance > 12)
        {
            Destroy(this.gameObject);
            return;
        }

        _movedDistance += _speed * Time.deltaTime;
		transform.Translate(_direction * _speed * Time.deltaTime);
	}

    private void OnTriggerEnter(Collider collider)
    {
        // The slider paddles are named "PlayerSliderLeft" and "PlayerSliderRight", so either one
        // matches.
        if (collider.gameObject.name.Contains("Player"))
        {
			Gamedata.Instance.SpawnFailSign(new Vector3(40f, 0f, -5f));
        }        
    }
}
