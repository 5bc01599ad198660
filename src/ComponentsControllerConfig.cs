/*
 * Serializable setting naming the component info file, defaulting to comp_info.
 */
using UnityEngine;

[System.Serializable]
public class ComponentsControllerConfig {
	public string infoFile = "comp_info";
}
