/*
 * Holds the visual and audio settings for one road theme, set in the Unity inspector.
 */
using UnityEngine;

public class RoadTheme : MonoBehaviour
{
	public string 	themeName;
	public bool 	showFloor=true;
	public string 	meshPath;
	public GameObject particlesOnCam;
	public Texture 	t_skybox;
	public string	BGM;
	public Material	floorMaterial;
	public Color 	fogColor;
}
