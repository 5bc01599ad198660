using UnityEngine;

/// <summary>
/// 루트 트랜스폼의 회전을 따라감. (포지션은 보지 않음)
/// </summary>
public class FollowRootRotation : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
    {
        // Copies only rotation, so the object keeps its own position while turning with the root.
        transform.rotation = transform.root.rotation;
	}
}
