/*
 * Drives one named texture animation on a mesh renderer, either by writing a _Rotation matrix into
 * its materials (rotation, panning, sprite-sheet cells) or by swapping the main texture through an
 * image sequence. AnimationManager calls Initialize once, then Play/Reset to start, and receives
 * AnimationLoopFinished and AnimationFinished callbacks from UpdateFrames. Start must also have
 * run, because it sets the manager reference that frame timing reads. Each Update dispatches on
 * the animation type while active and unpaused. Frame animations alternate between playing frames
 * and an optional random delay between loops, tracked by m_bLoopStarted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimationElement : MonoBehaviour{

	public enum TextureAnimType{
		Rotation,
		Pan,
		Frames,
		RotateAndPan
	}
	public enum LoopType{
		NoLoop,
		Loop,
		PingPong
	}
	public enum AnimationTechnique
	{
		Sprite,
		ImageSequence,
		TPSprite
	}
	
	[HideInInspector]
	public float m_fFPS = 15;
	
	[SerializeField]
	private string m_sAnimName = string.Empty;
	// time between two loops
	[HideInInspector]
	public float m_fMinTimeBetweenLoops = 0.8f;
	[HideInInspector]
	public float m_fMaxTimeBetweenLoops = 2.0f;
	
	[SerializeField]
	private TextureAnimType me_AnimType;
	[HideInInspector]
	public AnimationTechnique me_AnimTech;
	
	[SerializeField]
	private bool m_bFirstFrameRandom = false;
	
	// To be setted manually or if empty, a random has to be picked
	[HideInInspector]
	public int m_iPoseFrame = -1;
	
	[SerializeField]
	private bool m_bIgnoreFlipping = false;
	[SerializeField]
	private bool m_bInitWithPoseFrame = false;
	
	[HideInInspector]
	public Texture m_oSpriteTexture; // you can keep it set to null in case you have to select a random sprite that has the same Technique/Frames param as SpriteSheet
	[HideInInspector]
	public string m_sSpriteTextureName; // used for TPSprite
	[HideInInspector]
	public Texture[] m_aoAnimTextures;
	[HideInInspector]
	public string[] m_asAnimTexturesName; // used for TPSprite
	
	// INIT VALUES only used for free ImageSequence or Sprite!
	[HideInInspector]
	public float[] m_afRotationSpeed;
	
	[HideInInspector]
	public Vector2 m_vPivot;
	
	[HideInInspector]
	public Vector2[] m_avTranslationSpeed;
	[HideInInspector]
	public Vector2[] m_avTranslationStartPoint;
	[HideInInspector]
	public float[] m_afTranslationTimeBetweenLoop;
	[HideInInspector]
	public int m_iNumOfRowForFrames;
	[HideInInspector]
	public int m_iNumOfColForFrames;
	[HideInInspector]
	public int m_iFirstFrameIndex;
	[HideInInspector]
	public int m_iLastFrameIndex;
	[HideInInspector]
	public LoopType m_eLoopType;
	
	[HideInInspector]
	public int m_iNumOfMaterialToAnim;
	
	private AnimationManager m_oAnimManager;
	private int m_iCurrentAnimFrame = 0;
	
	private float m_fTimeSinceLastFrame = 0;
	private float m_fTimeSinceLastLoop = 0;
	private float m_fTimeBetweenFrames = 0;
	
	/// <summary>
	/// True while frames advance; false while the between-loop delay is counted in
	/// UpdateLoopsDelay.
	/// </summary>
	private bool m_bLoopStarted = false;
	private bool m_bPaused = false;
	
	private float m_fTimeBetweenLoops = 0;
	
	private bool m_bAnimTextureActive = false;
	
	private bool m_bFlipped = false;
	
	/// <summary>
	/// Per-material timers for the pan wait and the pan progress, indexed like the renderer's
	/// materials.
	/// </summary>
	private List<float> m_afTimeElapsedBetweenLoops = new List<float>();
	private List<float> m_afPanElapsedTime = new List<float>();
	
	/// <summary>
	/// A nonzero value replaces the local scale whenever the animation starts or jumps to its pose
	/// frame.
	/// </summary>
	[SerializeField]
	private Vector3 m_v3ScaleRespectOriginal;
	
	Vector3 m_v3OrigScale;
	[SerializeField]
	private Mesh m_oBaseMesh;
	
	/// <summary>
	/// UVs read in Initialize and restored by Flip when unflipping.
	/// </summary>
	private Vector2[] m_avOriginalUV;
	
	public string AnimationName { get { return m_sAnimName; } }
	public TextureAnimType AnimationType { get { return me_AnimType; } }
	public bool Flipped { get { return m_bFlipped; } }
	
	// Use this for initialization
	void Start () {
		
		// Must be set before any Frames update, since UpdateFrames reads the manager's Speed and
		// reports loop ends to it.
		m_oAnimManager = gameObject.GetComponent<AnimationManager>();
		
		if (m_bInitWithPoseFrame)
			GoToPoseFrame();
	}
	
	void Update()
	{
		if(!m_bAnimTextureActive || m_bPaused)
			return;
		
		UpdateTextureAnim();
	}
	
	public void OnDestroy()
	{
		m_oSpriteTexture = null;
		for(int i = 0;i<m_aoAnimTextures.Length;i++)
		{
			m_aoAnimTextures[i] = null;
		}
		m_aoAnimTextures = null;
	}
	
	
	private void UpdateTextureAnim()
	{
		switch(me_AnimType)
		{
		case TextureAnimType.Rotation:
			UpdateRotation();
			break;

		case TextureAnimType.Pan:
			UpdatePan();
			break;

		// A Frames animation either counts down the between-loop delay or advances frames, never
		// both in the same update.
		case TextureAnimType.Frames:
			
			// is there a loop delay between two anim loop?
			if (!m_bLoopStarted)
				UpdateLoopsDelay();
			else
				UpdateFrames();
			break;
			
		case TextureAnimType.RotateAndPan:
			RotateAndPan ();
			break;
		}
	}
	public float GetFPS()
	{
		return m_fFPS;
	}
	
	// Object valued at creation
	public void Initialize()
	{
		// The first loop delay is drawn here; Reset and each completed loop draw a new one.
		m_fTimeBetweenLoops = UnityEngine.Random.Range(m_fMinTimeBetweenLoops, m_fMaxTimeBetweenLoops);
		
		m_vPivot = new Vector2(0.5f, 0.5f);
		
		m_v3OrigScale = transform.localScale;
		
		for (int i = 0; i < m_iNumOfMaterialToAnim;i++)
		{
			m_afTimeElapsedBetweenLoops.Add(0);
			m_afPanElapsedTime.Add(0);
		}
		
		// Seconds per frame: 15 fps gives about 0.0667 s. An FPS of zero gives an infinite
		// interval, so frames never advance.
		m_fTimeBetweenFrames = 1.0f / m_fFPS;
		
		MeshFilter mf = (MeshFilter)GetComponent("MeshFilter");
		if (m_oBaseMesh != null)
			mf.mesh = m_oBaseMesh;
		// Cached after any base-mesh swap, so unflipping restores the UVs of the mesh actually in
		// use.
		m_avOriginalUV = mf.mesh.uv;
	}
	
	// To be called every time we need the animation to run
	public void Reset()
	{
		m_fTimeBetweenLoops = UnityEngine.Random.Range(m_fMinTimeBetweenLoops, m_fMaxTimeBetweenLoops);
		
		// Objects whose name contains _Mesh return to the scale captured in Initialize before the
		// optional override below.
		if (name.Contains("_Mesh") && transform.localScale != m_v3OrigScale)
			transform.localScale = m_v3OrigScale;
		
		if(m_v3ScaleRespectOriginal != Vector3.zero)
			transform.localScale = m_v3ScaleRespectOriginal;
		
		m_bAnimTextureActive = true;
		// Starting with m_bLoopStarted true plays the first loop at once, without the between-loop
		// delay.
		m_bLoopStarted = true;
		
		m_fTimeSinceLastLoop = 0.0f;
		m_fTimeSinceLastFrame = 0.0f;
		
		m_bPaused = false;
		
		if (me_AnimType == TextureAnimType.Frames && me_AnimTech == AnimationTechnique.Sprite)
			GetComponent<Renderer>().materials[0].mainTexture = m_oSpriteTexture;

		// Integer Random.Range excludes its upper bound, so a random start never lands on
		// m_iLastFrameIndex itself.
		if (m_bFirstFrameRandom)
			m_iCurrentAnimFrame = UnityEngine.Random.Range(m_iFirstFrameIndex, m_iLastFrameIndex);
		else
			m_iCurrentAnimFrame = m_iFirstFrameIndex;
		
		if (me_AnimType == TextureAnimType.Pan)
		{
			// Relies on Initialize having filled the per-material lists up to
			// m_iNumOfMaterialToAnim; each material's pan restarts from its start point with
			// cleared timers.
			for (int i = 0; i < GetComponent<Renderer>().materials.Length && i < m_iNumOfMaterialToAnim; i++)
			{
				m_afPanElapsedTime[i] = 0;
				m_afTimeElapsedBetweenLoops[i] = 0;
			
				Quaternion rotation = Quaternion.Euler(0, 0, 0);
				Matrix4x4 m = Matrix4x4.TRS(m_avTranslationStartPoint[i], rotation, Vector3.one);
				GetComponent<Renderer>().materials[i].SetMatrix("_Rotation", m);
			}
		}
		
		// start animating
		GoToNextFrame();
	}
	
	public void Play()
	{
		Reset();
	}
	
	public void Stop()
	{
		m_bAnimTextureActive = false;
	}
	
	public bool IsPlaying()
	{
		return m_bAnimTextureActive;
	}
	
	public void Pause()
	{
		m_bPaused = true;
	}
	public void UnPause()
	{
		m_bPaused = false;
	}
	
	/// <summary>
	/// Stores the frame as the pose frame, so it also becomes where a later non-looping finish
	/// rests.
	/// </summary>
	public void GoToFrame(int iFrameToShow)
	{
		m_iPoseFrame = iFrameToShow;
		GoToPoseFrame();
	}
	
	// for matrix frames
	public void GoToPoseFrame()
	{
		// Shows the pose frame once without setting m_bAnimTextureActive, so the frame stays still
		// until Play is called.
		if (m_iPoseFrame != -1)
		{
			if (name.Contains("_Mesh") && transform.localScale != m_v3OrigScale)
				transform.localScale = m_v3OrigScale;
		
			if(m_v3ScaleRespectOriginal != Vector3.zero)
				transform.localScale = m_v3ScaleRespectOriginal;
			
			if (me_AnimType == TextureAnimType.Frames && me_AnimTech == AnimationTechnique.Sprite)
				GetComponent<Renderer>().materials[0].mainTexture = m_oSpriteTexture;
			
			m_iCurrentAnimFrame = m_iPoseFrame;
			GoToNextFrame();
		}
	}
	
	// for matrix frames
	public void GoToFrameCoord(Vector2 vFrameCoord)
	{
		// Clearing both flags stops Update. The matrix then places frame coordinates at
		// vFrameCoord with unit scale, on the first material only.
		m_bLoopStarted = false;
		m_bAnimTextureActive = false;
		
		Quaternion rotation = Quaternion.Euler(0, 0, 0);
		Matrix4x4 m = Matrix4x4.TRS(vFrameCoord, rotation, Vector3.one);
		GetComponent<Renderer>().materials[0].SetMatrix("_Rotation", m);
	}
	
	public void Flip(bool bFlip, Vector2[] v2UV)
	{
		if(m_bIgnoreFlipping)
			return;

		MeshFilter mf = (MeshFilter)GetComponent("MeshFilter");
		// TPSprite elements are never touched here: flipping and unflipping both leave their mesh
		// UVs as they are.
		if(bFlip)
		{
			Vector2[] vArray = v2UV;
			if(me_AnimTech == AnimationTechnique.TPSprite)
			{
			}
			else
			{
				mf.mesh.uv = vArray;
			}
		}
		else
		{
			if(me_AnimTech != AnimationTechnique.TPSprite)
				mf.mesh.uv = m_avOriginalUV;
		}
	}
	
	private void UpdateLoopsDelay()
	{
		// Reached while m_bLoopStarted is false, which UpdateFrames sets when a Loop animation
		// with a positive maximum delay ends. The delay clock uses unscaled time, unlike frame
		// timing.
		if(m_eLoopType != LoopType.NoLoop)
		{
	        // Can't start new loop yet because animation pause is enabled
	        m_fTimeSinceLastLoop += UnityEngine.Time.deltaTime;
			if (m_fTimeSinceLastLoop >= m_fTimeBetweenLoops)
			{
				// Start the loop
				m_bLoopStarted = true;
				// Restarts at the first frame even when the animation was set to start on a random
				// frame.
				m_iCurrentAnimFrame = m_iFirstFrameIndex;
				
				// make it the next time we run
				m_fTimeSinceLastFrame = 0.0f;
				GoToNextFrame();
			}
		}
	}
	
	private void UpdateFrames()
	{
        // Time to start a new frame?
        m_fTimeSinceLastFrame += UnityEngine.Time.deltaTime * m_oAnimManager.Speed;
		// The timer is zeroed rather than reduced, so overshoot is dropped and at most one frame
		// advances per Update. For example, at Speed 2 a 0.0667 s interval is reached after about
		// 0.033 s of real time.
		if (m_fTimeSinceLastFrame >= m_fTimeBetweenFrames)
		{
			m_fTimeSinceLastFrame = 0.0f;

            // Choose next frame
            m_iCurrentAnimFrame++;
            // The end test differs by technique: sprite sheets end after m_iLastFrameIndex, and
            // image sequences end after the last texture in m_aoAnimTextures.
            if (((me_AnimTech == AnimationTechnique.Sprite || me_AnimTech == AnimationTechnique.TPSprite)
                && m_iCurrentAnimFrame > m_iLastFrameIndex) 
				|| (me_AnimTech == AnimationTechnique.ImageSequence && m_iCurrentAnimFrame >= m_aoAnimTextures.Length))
            {
                m_fTimeSinceLastLoop = 0.0f;
				
                if (m_eLoopType == LoopType.Loop)
                {
					// With a positive maximum delay, the frame steps back onto the last one and
					// the element enters the delay phase; otherwise it wraps straight to the first
					// frame.
					if (m_fMaxTimeBetweenLoops > 0)
					{
	                    m_fTimeBetweenLoops = UnityEngine.Random.Range(m_fMinTimeBetweenLoops, m_fMaxTimeBetweenLoops);
						m_iCurrentAnimFrame--;
				        m_bLoopStarted = false;
					}
					else
					{
						m_iCurrentAnimFrame = m_iFirstFrameIndex;
					}
					
					// Fires at every loop end, before the delay if there is one.
					m_oAnimManager.AnimationLoopFinished();
                }
                else
                {
					// Every loop type other than Loop, PingPong included, ends here. The element
					// holds the pose frame if one is set, else the last frame, then deactivates
					// and notifies the manager.
					if (m_iPoseFrame != -1)
					{
						m_iCurrentAnimFrame = m_iPoseFrame;
					}
					else
                    	m_iCurrentAnimFrame--;
				
                    m_bAnimTextureActive = false;
					
					m_oAnimManager.AnimationFinished();
                }
            }
			
            GoToNextFrame();
        }
	}
	
	private void GoToNextFrame()
	{
		// Only Frames animations change here. For Sprite, the frame index selects a cell of a grid
		// of m_iNumOfColForFrames by m_iNumOfRowForFrames; TPSprite writes nothing.
		if (me_AnimType == TextureAnimType.Frames)
		{
            // TextureFrame Animation
			if (me_AnimTech == AnimationTechnique.Sprite)
			{
				// Rows count from the top of the texture. With 4 columns and 2 rows, frame 5 gives
				// row 5/4+1 = 2 and column 1, so offset (0.25, 1 - 2*0.5 = 0) and scale (0.25,
				// 0.5); frame 0 gives offset (0, 0.5).
				Quaternion rotation = Quaternion.Euler(0, 0, 0);
				
				// Calcualte our col and row based on how many cols and rows we have
			    int thisFrameRow = m_iCurrentAnimFrame / m_iNumOfColForFrames + 1;
			    int thisFrameCol = m_iCurrentAnimFrame % m_iNumOfColForFrames;
			
			    Vector2 thisFrameCoord; 
			    thisFrameCoord.x = thisFrameCol * (1.0f / m_iNumOfColForFrames);
			    thisFrameCoord.y = 1f - thisFrameRow * (1.0f / m_iNumOfRowForFrames);
				
				// Move to next frame's location
				Vector3 thisFrameScale =
					new Vector3(1.0f / m_iNumOfColForFrames, 1.0f / m_iNumOfRowForFrames, 1);
				
				Matrix4x4 m = Matrix4x4.TRS(thisFrameCoord, rotation, thisFrameScale);
				GetComponent<Renderer>().materials[0].SetMatrix("_Rotation", m);
			}
			// Texture2D Animation
            else if (me_AnimTech == AnimationTechnique.ImageSequence)
            {
				// An index past the sequence is logged and replaced by a random valid frame
				// instead of throwing.
				if (m_iCurrentAnimFrame < m_aoAnimTextures.Length)
					GetComponent<Renderer>().material.mainTexture = m_aoAnimTextures[m_iCurrentAnimFrame];
				else
				{
					Debug.LogError("Last Frame Wrong! Check m_iLastFrame set for anim " + m_sAnimName);
					m_iCurrentAnimFrame = UnityEngine.Random.Range(0, m_aoAnimTextures.Length);
					GetComponent<Renderer>().material.mainTexture = m_aoAnimTextures[m_iCurrentAnimFrame];
				}
            }
        }
	}
	
	private void UpdatePan()
	{
		if (GetComponent<Renderer>() != null)
		{
			for (int i = 0; i < GetComponent<Renderer>().materials.Length && i < m_iNumOfMaterialToAnim; i++)
			{
	            // A pan lasts 1 / x speed seconds, the time the x offset needs to travel one unit;
	            // x speed 0.5 gives 2 s. A zero x speed makes the limit infinite, so that pan
	            // never ends.
	            if (m_afPanElapsedTime[i] < 1 / m_avTranslationSpeed[i].x)
	            {
					m_afTimeElapsedBetweenLoops[i] += UnityEngine.Time.deltaTime;
					
					// Each material first waits its own between-loop time, or not at all when that
					// array is empty. The wait timer keeps counting while panning.
					if (m_afTranslationTimeBetweenLoop.Length == 0 || m_afTimeElapsedBetweenLoops[i] >= m_afTranslationTimeBetweenLoop[i])
					{
						if(m_avTranslationSpeed[i].x != 0 || m_avTranslationSpeed[i].y != 0)
						{
							Quaternion rotation = Quaternion.Euler(0, 0, 0);
							m_afPanElapsedTime[i] += UnityEngine.Time.deltaTime;
							// The offset grows linearly from the start point: start + elapsed *
							// speed.
							Matrix4x4 m = Matrix4x4.TRS(m_avTranslationStartPoint[i] +
								m_afPanElapsedTime[i] * m_avTranslationSpeed[i], rotation, Vector3.one);
							GetComponent<Renderer>().materials[i].SetMatrix("_Rotation", m);
							
							// we've arrived at the end
							if (m_afPanElapsedTime[i] >= 1 / m_avTranslationSpeed[i].x && m_eLoopType == LoopType.Loop)
							{
								// Clearing both timers makes the material wait its between-loop
								// time again. Without Loop, the elapsed time stays past the limit
								// and the pan freezes on its last offset.
								m_afPanElapsedTime[i] = 0;
								m_afTimeElapsedBetweenLoops[i] = 0;
							}
						}
					}
				}
			}
		}
	}
	
	private void UpdateRotation()
	{
		// Angles come from Time.time, not from a timer reset by Play, so rotation follows global
		// time. Materials with zero speed keep whatever matrix they already had.
		for (int i = 0; i < GetComponent<Renderer>().materials.Length && i < m_iNumOfMaterialToAnim; i++)
		{
			if (m_afRotationSpeed[i] != 0)
			{
				Matrix4x4 center = Matrix4x4.TRS(-m_vPivot, Quaternion.identity, Vector3.one);
			    
				Quaternion q = Quaternion.Euler(0, 0, UnityEngine.Time.time * m_afRotationSpeed[i]);
				Matrix4x4 rot = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
				
				Matrix4x4 centerbh = Matrix4x4.TRS(m_vPivot, Quaternion.identity, Vector3.one);
				 
				// Translate by -pivot, rotate, then translate back: this rotates about m_vPivot,
				// which Initialize sets to the texture centre (0.5, 0.5).
				GetComponent<Renderer>().materials[i].SetMatrix("_Rotation", centerbh * rot * center);
			}
		}
	}
	
	private void RotateAndPan()
	{
		for (int i = 0; i < GetComponent<Renderer>().materials.Length && i < m_iNumOfMaterialToAnim; i++)
		{
			// Rotate materials
			Matrix4x4 center = Matrix4x4.TRS(-m_vPivot, Quaternion.identity, Vector3.one);
			    
			Quaternion q = Quaternion.Euler(0, 0, UnityEngine.Time.time * m_afRotationSpeed[i]);
			Matrix4x4 rot = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
			
			Matrix4x4 t = Matrix4x4.TRS(UnityEngine.Time.time * m_avTranslationSpeed[i], Quaternion.identity, Vector3.one);
			 
			// Unlike UpdateRotation, the pivot is not added back; the rotated coordinates are
			// offset by Time.time * translation speed instead. Every material in range is written,
			// even with zero speeds.
			GetComponent<Renderer>().materials[i].SetMatrix("_Rotation", t * rot * center);
		}
	}
}
