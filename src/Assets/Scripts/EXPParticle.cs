/*
 * Plays the attached particle system just above a given point. After cWaitTime, it pulls the
 * particles toward the object named Akari for cDeleteSpeed seconds, then clears them. Awake must
 * run first so that invoke has the cached transform, target and system.
 */
using UnityEngine;
using System.Collections;

public class EXPParticle : MonoBehaviour 
{
	private Transform mTransform;
	private Transform mTarget;
	private ParticleSystem mSystem;
	
	public float cWaitTime   = 0.3f;
	public float cMoveSpeed  = 20.0f;
	public float cDeleteSpeed= 2.0f;

	private void Awake()
	{
		mTransform = transform;
		mTarget    = GameObject.Find("Akari").transform;
		mSystem    = GetComponent<ParticleSystem>();
	}
	
	public void invoke(Vector3 position)
	{
		mTransform.position = position + new Vector3(0.0f, 0.2f, 0.0f);
		mSystem.Play();
		StartCoroutine(seq_Implode());
	}

	private IEnumerator seq_Implode()
	{		
		yield return new WaitForSeconds(cWaitTime);

		var particles = new ParticleSystem.Particle[mSystem.particleCount];
		float timeout = Time.time + cDeleteSpeed;
		while(Time.time < timeout)
		{			
			int num = mSystem.GetParticles(particles);
			// The share of particles that move grows from none to all over the first half of
			// cDeleteSpeed. With 2 s, half the particles move once 0.5 s has passed, and all of
			// them move from 1 s on.
			int startmove = (int)((float)num * Mathf.Min(1.0f, (1.0f - (timeout - Time.time)/cDeleteSpeed) * 2.0f));
			for(int i = 0; i < startmove; ++i)
			{
				particles[i].position = Vector3.Lerp(particles[i].position, mTarget.position, cMoveSpeed * Time.deltaTime);			
		    }
			
		    mSystem.SetParticles(particles, num);			
			yield return new WaitForFixedUpdate();		
		}
		
		mSystem.Clear();
	}
}
