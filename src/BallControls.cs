/*
 * Ball data: a static shield flag shared by all, plus particles.
 */
using UnityEngine;

public class BallControls : MonoBehaviour {
	public static bool isshield;
	public bool isclone;
	public ParticleSystem destructionparticle;
}
