/*
 * Alignment choices for numbers; a default-initialized NumberAlign is Center, value 0.
 */
using UnityEngine;

public enum NumberAlign {
	Center	= 0,
	Left	= 1,
	Right	= 2,
}
