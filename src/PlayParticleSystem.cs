using UnityEngine;

// Calls Stop() and Play() on the attached PS
// Useful if PS was emitting with "World" parameters, due to which Stop() call doesn't fade the particles
public class PlayParticleSystem : MonoBehaviour
{
    private ParticleSystem ps;

    /// <summary>
    /// Emission starts off so nothing shows until Play is called.
    /// </summary>
    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();

        if (ps != null)
            ps.enableEmission = false;
    }

    [ContextMenu("Play")]
    public void Play()
    {
        if (ps != null)
        {
            // Stop and Play in this order restart the system from a clean state, clearing
            // particles that would otherwise linger after a plain Stop.
            ps.Stop();
            ps.enableEmission = true;
            ps.Play();
        }
    }
}
