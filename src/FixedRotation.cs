using UnityEngine;

/// <summary>
/// Rotation을 고정시킴.
/// </summary>
public class FixedRotation : MonoBehaviour
{
    public Quaternion rotation = Quaternion.identity;
	// Update is called once per frame
	void Update ()
    {
        transform.rotation = rotation;
    }
}
