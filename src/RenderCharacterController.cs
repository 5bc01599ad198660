/*
 * Poses a preview character for a render camera. Each entry pairs a character ID with its
 * PlayerController and a camera point. GetInstance returns the last instance to run Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class  RenderCharacterEntry
{
		public string characterID;
		public PlayerController character;
		public Transform camPt;
}

public class RenderCharacterController : MonoBehaviour
{
		static RenderCharacterController _instance;
		public List<RenderCharacterEntry> entries;
		public Camera renderCamera;
		
		public static RenderCharacterController GetInstance ()
		{
				return _instance;
		}

	private void Awake ()
	{
		_instance = this;		
	}

	public void selectCharacter (string id)
	{
		// Find returns the first entry whose ID matches, or null.
		RenderCharacterEntry entry = entries.Find(delegate(RenderCharacterEntry obj) { if (obj.characterID == id) return true; return false;});

		// An unknown ID leaves the camera and characters unchanged.
		if (entry == null) return;

		renderCamera.transform.position = entry.camPt.position;
		renderCamera.transform.rotation = entry.camPt.rotation;

		entry.character.isRenderCharacter = true;
		entry.character.animation.enabled = true;
		entry.character.enableWings(false);
		entry.character.playDefaultIdleAnimation();
	}
}
