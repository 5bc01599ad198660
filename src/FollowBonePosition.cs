using UnityEngine;

/// <summary>
/// BoneName을 입력하면 해당 본을 찾아 그곳으로 이동. 본은 트랜스폼의 루트에서 찾음.
/// </summary>
public class FollowBonePosition : MonoBehaviour
{
    public string boneName;
    Transform target;
    // Use this for initialization
    void Start()
    {
        // The bone is looked up once, so a bone added later or renamed is not found.
        target = transform.root.FindChild(boneName);
    }

    // Update is called once per frame
    void Update ()
    {
        // With no bone found, the object stays where it is.
        if (target != null)
        {
            transform.position = target.position;
        }
	}
}
