/*
 * Pairs an event name with a Hashtable of its parameters.
 */
using UnityEngine;
using System.Collections;

public class AppEventParams {
    public string name;
    public Hashtable param;
}
