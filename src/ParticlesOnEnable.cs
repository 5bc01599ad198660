/*
 * Switches emission of a set of particle systems on and off with this component's enabled state,
 * and destroys them after a delay when it is destroyed. Start builds a "particleParent" holder
 * under this object's parent at local origin. It moves each system flagged at the same index in
 * attachOnRoot into that holder, so those systems follow the parent rather than this object.
 */
using UnityEngine;

public class ParticlesOnEnable : MonoBehaviour
{
    public ParticleSystem[] ps;
    public bool[] attachOnRoot;
    public GameObject psParent;

    void Awake()
    {

    }

    void OnEnable()
    {
        for (int i = 0; i < ps.Length; i++)
        {
            if (ps[i] != null)
                ps[i].enableEmission = true;
        }
    }

    void Start()
    {
        psParent = new GameObject("particleParent");
        psParent.transform.parent = transform.parent;
        psParent.transform.localPosition = Vector3.zero;
        psParent.transform.localRotation = Quaternion.identity;

        for (int i = 0; i < ps.Length; i++)
        {
            if (ps[i] != null)
            {
                // attachOnRoot may be shorter than ps; systems with no matching flag stay where
                // they are.
                if (i < attachOnRoot.Length)
                {
                    if (attachOnRoot[i] == true)
                        ps[i].transform.parent = psParent.transform;
                }
            }
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < ps.Length; i++)
        {
            if (ps[i] != null)
                ps[i].enableEmission = false;
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < ps.Length; i++)
        {
            if (ps[i] != null)
            {
                ps[i].enableEmission = false;

                Destroy(ps[i].gameObject, 2.0f);
            }
        }
        // The holder made in Start goes with them.
        if (psParent != null)
            Destroy(psParent, 2.0f);
    }
}
