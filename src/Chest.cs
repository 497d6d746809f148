/*
 * Holds a hinge GameObject reference for other scripts to use.
 */
using UnityEngine;

public class Chest : MonoBehaviour {

    public GameObject hinge;

}
