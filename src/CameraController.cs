using UnityEngine;

/// <summary>
/// The run camera: eases to a point behind and above the runner's camera point, further back
/// while boosting, a little higher in a jump and lower in a slide.
/// </summary>
public class CameraController : MonoBehaviour
{
	public static CameraController Instance { get; private set; }

	public float distance = 4f;
	public float height = 2f;
	public float boostDistance = 6f;
	public float boostHeight = 3f;
	public float jumpRaise = 0.5f;
	public float duckDrop = 0.5f;
	public float lerpSpeed = 5f;

	void Awake()
	{
		Instance = this;
	}

	public void UpdateRunCam(bool boosting, bool jumping, bool ducking)
	{
		Transform pt = GameController.GetInstance().getCurrentPlayer().camPt;

		float d = boosting ? boostDistance : distance;
		float h = boosting ? boostHeight : height;
		if (jumping)
			h += jumpRaise;
		if (ducking)
			h -= duckDrop;

		Vector3 target = pt.position - pt.forward * d + Vector3.up * h;
		transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * lerpSpeed);
		transform.rotation = pt.rotation;
	}
}
