/*
 * Component that carries a single integer Code.
 */
using UnityEngine;

public class Changshengwan : MonoBehaviour {
	public int Code;
}
