using UnityEngine;

public class RotaterGameCube : MonoBehaviour
{
    public float CurrentTime { get; private set; }

	// Use this for initialization
	void Start ()
    {
        CurrentTime = 0f;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!Gamedata.Instance.IsRunning)
        {
            return;
        }

        CurrentTime += Time.deltaTime;
	}

    private void OnTriggerEnter(Collider other)
    {
        Destroy(this.gameObject);
    }
}
