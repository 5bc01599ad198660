using UnityEngine;

/// <summary>
/// BoneName을 입력하면 해당 본을 찾아 자식으로 들어감.
/// 본은 트랜스폼의 루트에서 찾음.
/// </summary>
public class AttachToBoneOnEnable : MonoBehaviour
{
    public string boneName;
	// Use this for initialization
	void Start ()
    {
        // Only direct children of the root match a plain name. If no bone matches, the parent
        // becomes null and the object moves to the scene root.
        Transform targetBone = transform.root.FindChild(boneName);
        transform.parent = targetBone;
        // Snaps the object onto the bone once; after that it moves with its parent.
        transform.localPosition = Vector3.zero;
	}
}
