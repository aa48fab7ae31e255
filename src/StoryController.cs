/*
 * Runs an intro cutscene as a chain of scenes S1 to S8, followed by a flashing background and a
 * scene change. Awake looks up every scene object by name, and Start hides all but S1 and begins
 * the first walk tween. From there, private steps schedule each other through Invoke with fixed
 * delays, and the public methods resume the chain when they are called from outside. Counter
 * fields let one callback do different work on successive calls. Invoke takes method names as
 * strings, so renaming any step breaks the chain.
 */
using UnityEngine;

public class StoryController : MonoBehaviour
{
	GameObject m_S1;				// UI		지렁이 -> 옴니버스 대화	
	/// <summary>
	/// Counts calls to S1TalkOnFinished; only counts 0 and 1 schedule a bubble, so the exchange
	/// runs once.
	/// </summary>
	int m_iS1TalkIdx;				// int		대화를 껐다 켰다 하기위한 인덱스	
	
	GameObject m_S1Talk1;			// UI		대화내용1
	GameObject m_S1Talk2;			// UI		대화내용2
	
	/// <summary>
	/// Counts the walk steps after the first one; at 5 the walk ends and S2 is scheduled.
	/// </summary>
	int m_iS1OmiWalkIdx;			// int		옴니 걷기용 인덱스
	/// <summary>
	/// Set to 82 in Awake; each walk step moves left by this amount.
	/// </summary>
	float m_fS1OmiWalkDx;			// float	옴니가 다음 프레임에 이동할 X값	
	
	GameObject m_S1OmiWalk;			// UI		옴니 걸어서 지나가는거		
	
	TweenPosition m_S1OmiWalkTween;	// Tween	옴니 걸어서 지나가는거 Tween
	
	GameObject m_S2;				// UI		옴니버스 -> UFO 등장
	
	public Texture S2BTexture;		// Texture	스토리2 배경
		
	/// <summary>
	/// At 0, a call to S2UFOOnFinished moves the UFO; any later call shows the spotlight instead.
	/// </summary>
	int m_iS3TweenIdx;				// int		스토리3의 트윈용 인덱스		
	
	GameObject m_S3;				// UI		UFO 총쏘는거		
	
	GameObject m_S3Focus;			// UI		스포트라이트
	
	GameObject m_S4;				// UI		스포트라이트 -> 옴니버스 2등장
	
	GameObject m_S4Focus;			// UI		스포트라이트
	
	GameObject m_S5;				// UI		UFO -> 지형 열림
	
	TweenPosition m_S5Lin1Tween;	// Tween	UFO가 옴니버스 경로로 따라가는거 1
	TweenPosition m_S5Lin2Tween;	// Tween	UFO가 옴니버스 경로로 따라가는거 2
	TweenPosition m_S5Lin3Tween;	// Tween	UFO가 옴니버스 경로로 따라가는거 3
	TweenPosition m_S5Lin4Tween;	// Tween	UFO가 옴니버스 경로로 따라가는거 4
		
	GameObject m_S5Gate1;			// UI		게이트 1
	GameObject m_S5Gate2;			// UI		게이트 2
	GameObject m_S5Gate3;			// UI		게이트 3
	GameObject m_S5Gate4;			// UI		게이트 4		
		
	GameObject m_S6;				// UI		옴니버스 2 -> 옴니 대화 및 덫 설치
		
	GameObject m_S7;				// UI		옴니 맞고 동료들 뛰어오고 옴니는 덫 당김
	
	public Texture S7OmiDamange;	// Texture	옴니 맞는 화면
		
	GameObject m_S8;				// UI		옴니 -> 히어로, 울음소리
	
	public Texture S8Img;			// Texture	옴니 이미지
		
	GameObject m_BGWhite;			// UI		BG 하얀색
	
	public Texture BGTexture;		// Texture	BG 텍스쳐
	
	TweenAlpha m_BGTweenAlpha;		// Tween	BG Alpha Tween
		
	/// <summary>
	/// Selects which fade BGShowAlpha plays next.
	/// </summary>
	int m_iBGAlphaIdx;				// int		Bg Alpha 인덱스
	
	AudioSource m_Sound;			// Sound	배경음
	
	AudioSource m_S1AudioSource;	// Sound	S1 지렁이
	
	AudioSource m_S2AudioSource;	// Sound	S2 UFO			
	
	AudioSource m_S3AudioSource;	// Sound	S3 UFO
		
	AudioSource m_S4AudioSource;	// Sound	S4 옴니
		
	/// <summary>
	/// Index 0 plays when S5 appears and index 1 when S5UFOOnFinished runs; the order follows
	/// GetComponents on S5.
	/// </summary>
	AudioSource[] m_S5AudioSource;	// Sound	S5 UFO SIM enter, Eat	
		
	AudioSource m_S6AudioSource;	// Sound	6	
		
	/// <summary>
	/// Indices 0 and 1 start together with S7 and index 2 starts on the impact, so S7 needs at
	/// least three sources.
	/// </summary>
	AudioSource[] m_S7AudioSource;	// Sound	S7 8bit, footstep, impact	
		
	AudioSource[] m_S8AudioSource;	// Sound	S8 8bit, impact	
	
	void Awake()		// UI 찾아서 변수에 집어넣기, 초기화
	{
		m_iS1TalkIdx = 0;
		m_iS1OmiWalkIdx = 0;
		m_iS3TweenIdx = 0;
		m_iBGAlphaIdx = 0;
	
		// GameObject.Find returns only active objects, so every scene object must be active when
		// the scene loads; Start hides them only after these lookups have run.
		m_S1 = GameObject.Find("S1");
		m_S1AudioSource = m_S1.GetComponent<AudioSource>();
			
		m_S1Talk1 = GameObject.Find("S1Talk1");
		m_S1Talk2 = GameObject.Find("S1Talk2");
		
		m_fS1OmiWalkDx = 82;
		m_S1OmiWalk = GameObject.Find("S1OmiWalk");
		m_S1OmiWalkTween = m_S1OmiWalk.GetComponent<TweenPosition>();
		
		m_S2 = GameObject.Find("S2");
		m_S2AudioSource = m_S2.GetComponent<AudioSource>();
				
		m_S3 = GameObject.Find("S3");
		m_S3AudioSource = m_S3.GetComponent<AudioSource>();
			
		m_S3Focus = GameObject.Find("S3Focus");
			
		m_S4 = GameObject.Find("S4");
		m_S4AudioSource = m_S4.GetComponent<AudioSource>();
		
		m_S4Focus = GameObject.Find("S4Focus");
			
		m_S5 = GameObject.Find("S5");
		m_S5AudioSource = m_S5.GetComponents<AudioSource>();
		m_S5Lin1Tween = GameObject.Find("S5Line1").GetComponent<TweenPosition>();
		m_S5Lin2Tween = GameObject.Find("S5Line2").GetComponent<TweenPosition>();
		m_S5Lin3Tween = GameObject.Find("S5Line3").GetComponent<TweenPosition>();
		m_S5Lin4Tween = GameObject.Find("S5Line4").GetComponent<TweenPosition>();
		m_S5Gate1 = GameObject.Find("S5Gate1");
		m_S5Gate2 = GameObject.Find("S5Gate2");
		m_S5Gate3 = GameObject.Find("S5Gate3");
		m_S5Gate4 = GameObject.Find("S5Gate4");
			
		m_S6 = GameObject.Find("S6");
		m_S6AudioSource = m_S6.GetComponent<AudioSource>();
			
		m_S7 = GameObject.Find("S7");
		m_S7AudioSource = m_S7.GetComponents<AudioSource>();
			
		m_S8 = GameObject.Find("S8");
		m_S8AudioSource = m_S8.GetComponents<AudioSource>();
			
		m_BGWhite = GameObject.Find("baseWhite");
			
		m_BGTweenAlpha = GameObject.Find("BG").GetComponent<TweenAlpha>();
		
		m_Sound = GetComponent<AudioSource>();
	}
	
	void Start()		// 스토리 시작시
	{
		m_Sound.Play();
		
		m_S1AudioSource.Play();
		
		m_S2.SetActive(false);
		
		m_S3.SetActive(false);
		m_S3Focus.SetActive(false);
		
		m_S1Talk2.SetActive(false);
		
		m_S4.SetActive(false);
		m_S4Focus.SetActive(false);
			
		m_S5.SetActive(false);
			
		m_S6.SetActive(false);
			
		m_S5Gate1.SetActive(false);
		m_S5Gate2.SetActive(false);
		m_S5Gate3.SetActive(false);
		m_S5Gate4.SetActive(false);
		
		// The first step goes from the current position to 82 units left at height -450; with x =
		// 500 it targets (418, -450, 0).
		m_S1OmiWalkTween.from = m_S1OmiWalk.transform.localPosition;
		m_S1OmiWalkTween.to = new Vector3(m_S1OmiWalk.transform.localPosition.x - m_fS1OmiWalkDx, -450.0f,0.0f);
		
		m_S1OmiWalkTween.ResetToBeginning();
		m_S1OmiWalkTween.PlayForward();
		
		m_S7.SetActive(false);
			
		m_S8.SetActive(false);
			
		m_BGWhite.SetActive(false);
	}
	
	/// <summary>
	/// Each call starts the next step from where the last one stopped, with height -414 on even
	/// counts and -450 on odd ones. Start plays step one, and calls at counts 0 to 4 play steps two
	/// to six, so the walk covers six steps or 492 units. The call at count 5 schedules S2Appear
	/// after 0.5 s instead of another step.
	/// </summary>
	public void S1WalkOnFinished()			
	{
		m_S1OmiWalkTween.from = m_S1OmiWalk.transform.localPosition;
		
		if(m_iS1OmiWalkIdx >= 5) // 화면 밖으로 나갔을때
		{
			Invoke("S2Appear",0.5f);
		
			// Returning before the increment keeps the count at 5.
			return;
		}
		else if(m_iS1OmiWalkIdx % 2 == 0) // 옴니와 옴니버스의 높이가 다르니 곱해지지 않는 값으로 관리할것
		{
			m_S1OmiWalkTween.to = new Vector3(m_S1OmiWalk.transform.localPosition.x - m_fS1OmiWalkDx, -414.0f,0.0f);	
		}
		else
		{
			m_S1OmiWalkTween.to = new Vector3(m_S1OmiWalk.transform.localPosition.x - m_fS1OmiWalkDx, -450.0f,0.0f);	
		}
		
		++m_iS1OmiWalkIdx;
		
		m_S1OmiWalkTween.ResetToBeginning();
		m_S1OmiWalkTween.PlayForward();
	}
	
	/// <summary>
	/// Both bubbles hide, then one reappears after 0.2 s: the first call shows Talk2, the second
	/// shows Talk1, and later calls leave both hidden.
	/// </summary>
	public void S1TalkOnFinished()			// 대화하기를 주기적으로 켰다 껐다
	{
		m_S1Talk1.SetActive(false);
		m_S1Talk2.SetActive(false);
		
		if(m_iS1TalkIdx == 0)
		{
			Invoke("S1Talk2Reset",0.2f);
		}
		else if(m_iS1TalkIdx == 1)
		{
			Invoke("S1Talk1Reset",0.2f);
		}
		
		++m_iS1TalkIdx;
	}
	void S1Talk1Reset()
	{
		m_S1Talk1.SetActive(true);
			
		TweenRotation tween = m_S1Talk1.GetComponent<TweenRotation>();
		// Rewinding before PlayForward makes the rotation replay from its start each time the
		// bubble reappears.
		tween.ResetToBeginning();
		tween.PlayForward();
	}
	
	void S1Talk2Reset()
	{
		m_S1Talk2.SetActive(true);
			
		TweenRotation tween = m_S1Talk2.GetComponent<TweenRotation>();
		tween.ResetToBeginning();
		tween.PlayForward();
	}
	
	void S2Appear()
	{
		m_S1AudioSource.Stop();
		
		m_S2.SetActive(true);
		
		m_S2AudioSource.Play();
		
		// S2 shows for 0.8 s before its background is frozen.
		Invoke("S2Stop",0.8f);
	}
	
	void S2Stop()
	{
		GameObject bg = GameObject.Find("S2Bg");
		
		TweenPosition tween = bg.GetComponent<TweenPosition>();
		// Disabling the tween stops it updating, so the fixed position set next is not overwritten
		// on the following frame.
		tween.enabled = false;
		
		bg.transform.localPosition = new Vector3(5.0f, 0.0f, 0.0f);
		
		UITexture imgTexture = bg.GetComponent<UITexture>();
		imgTexture.mainTexture = S2BTexture;
		
		Invoke("S3Appear",0.5f);
	}
	
	void S3Appear()
	{
		m_S2AudioSource.Stop();
		m_S3.SetActive(true);
		m_S3AudioSource.Play();
	}
	
	public void S2UFOOnFinished()			
	{
		// The first call moves the UFO from its current spot to y = 40 over 0.2 s, keeping x. The
		// second and later calls show the spotlight, which EndS3Focus freezes 0.5 s later.
		if(m_iS3TweenIdx == 0)
		{
			GameObject ufoObj = GameObject.Find("S3UFO");
		
			TweenPosition fireTween = ufoObj.GetComponent<TweenPosition>();
			fireTween.from = ufoObj.transform.localPosition;
			fireTween.to = new Vector3(ufoObj.transform.localPosition.x, 40.0f,0.0f);		
			fireTween.duration = 0.2f;		
		
			fireTween.ResetToBeginning();
			fireTween.PlayForward();
		}
		else
		{
			m_S3Focus.SetActive(true);
			Invoke("EndS3Focus", 0.5f);
		}
		
		++m_iS3TweenIdx;
	}
	
	void EndS3Focus()
	{
		TweenAlpha tween = m_S3Focus.GetComponent<TweenAlpha>();
		// Stopping the alpha tween and forcing alpha 1 leaves the spotlight fully opaque instead
		// of mid-fade.
		tween.enabled = false;
		
		UITexture imgTexture = m_S3Focus.GetComponent<UITexture>();
		imgTexture.alpha = 1.0f;
		
		Invoke("S4Appear",0.5f);
	}
	
	void S4Appear()
	{
		m_S3AudioSource.Stop();
		
		// The click sound starts 0.4 s after S4 is shown.
		Invoke ("ClickSound",0.4f);
		
		m_S4.SetActive(true);
	}
	
	void ClickSound()
	{
		m_S4AudioSource.Play();	
	}
	
	public void EnemyPressButtonOnFinished()	
	{
		m_S4Focus.SetActive(true);
		Invoke("S5Appear",0.5f);
	}
	
	void S5Appear()
	{
		m_S4AudioSource.Stop();
		m_S5.SetActive(true);
		
		m_S5AudioSource[0].Play();	
	}
	
	public void S5UFOOnFinished()
	{
		// The second S5 source plays while the four line tweens start together.
		m_S5AudioSource[1].Play();
		
		m_S5Lin1Tween.enabled = true;
		m_S5Lin2Tween.enabled = true;
		m_S5Lin3Tween.enabled = true;
		m_S5Lin4Tween.enabled = true;
	}
	
	public void S5Gate1Open()
	{
		m_S5Gate1.SetActive(true);	
	}
	public void S5Gate2Open()
	{
		m_S5Gate2.SetActive(true);	
	}
	public void S5Gate3Open()
	{
		m_S5Gate3.SetActive(true);	
	}
	public void S5Gate4Open()
	{
		m_S5Gate4.SetActive(true);	
		
		// Only the fourth gate advances the story; gates 1 to 3 just appear.
		Invoke("S6Appear",0.5f);
	}
	
	void S6Appear()
	{
		// S1 to S5 are destroyed here, so their fields must not be used once S6 has appeared.
		Destroy(m_S1);
		Destroy(m_S2);
		Destroy(m_S3);
		Destroy(m_S4);
		
		m_S5AudioSource[0].Stop();
		m_S5AudioSource[1].Stop();
		
		Destroy(m_S5);
		
		m_S6.SetActive(true);
		
		m_S6AudioSource.Play();
	}
	
	public void S6OnFinished()			
	{
		Invoke("S7Appear",0.5f);
	}
	
	void S7Appear()
	{
		m_S6AudioSource.Stop();
		
		m_S7.SetActive(true);
		
		m_S7AudioSource[0].Play();
		m_S7AudioSource[1].Play();
	}
	
	public void S7Omi2RunOnFinished()
	{
		m_S7AudioSource[2].Play();
		
		// The impact swaps the texture of S7Omi2 and enables its alpha tween for one second; S7End
		// then stops the tween at full opacity.
		UITexture imgTexture = GameObject.Find("S7Omi2").GetComponent<UITexture>();
		imgTexture.mainTexture = S7OmiDamange;
		
		TweenAlpha tween = GameObject.Find("S7Omi2").GetComponent<TweenAlpha>();
		tween.enabled = true;
		
		Invoke ("S7End",1.0f);
	}
	
	void S7End()
	{
		TweenAlpha tween = GameObject.Find("S7Omi2").GetComponent<TweenAlpha>();
		tween.enabled = false;
		
		UITexture imgTexture = GameObject.Find("S7Omi2").GetComponent<UITexture>();
		imgTexture.alpha = 1.0f;
		
		Invoke ("S8Appear",0.5f);
	}
	
	void S8Appear()
	{
		// All three S7 sources stop here, including the impact started by S7Omi2RunOnFinished.
		m_S7AudioSource[0].Stop();
		m_S7AudioSource[1].Stop();
		m_S7AudioSource[2].Stop();
		m_S8.SetActive(true);
		
		m_S8AudioSource[0].Play();
		m_S8AudioSource[1].Play();
		
		// Timeline from S8Appear: the image swaps at 0.5 s, and at 1.0 s S8Omi is removed and the
		// gun tween starts.
		Invoke ("S8OmiPrepare",0.5f);
	}
	
	void S8OmiPrepare()
	{
		UITexture imgTexture = GameObject.Find("S8Omi").GetComponent<UITexture>();
		imgTexture.mainTexture = S8Img;
		
		Invoke ("S8OmiTakeGun",0.5f);
	}
	
	void S8OmiTakeGun()
	{
		GameObject objOmi = GameObject.Find("S8Omi");
		Destroy (objOmi);
		
		TweenPosition tween = GameObject.Find("S8OmiGun").GetComponent<TweenPosition>();
		tween.enabled = true;
	}
	
	public void S8OmiShowGunOnFinished()
	{
		Invoke ("StoryDone",0.5f);
	}
	
	void StoryDone()
	{
		// After S6 to S8 are destroyed, BG is made transparent and given its final texture before
		// its alpha tween is enabled.
		Destroy (m_S6);
		Destroy (m_S7);
		
		m_S8AudioSource[0].Stop();
		m_S8AudioSource[1].Stop();
		Destroy (m_S8);
		
		UITexture imgTexture = GameObject.Find("BG").GetComponent<UITexture>();
		imgTexture.alpha = 0.0f;
		imgTexture.mainTexture = BGTexture;
		
		m_BGTweenAlpha.enabled = true;
	}
	
	
	/// <summary>
	/// The first call, made while baseWhite is still hidden from Start, shows it and fades BG from
	/// 1 to 0 over 0.5 s, which uses count 0. Calls at counts 1 to 5 alternate fade-in and fade-out
	/// lasting 0.5, 0.25, 0.2, 0.2 and 1.0 s, ending fully opaque. A count of 6 or more schedules
	/// GoToNextScene after 0.5 s.
	/// </summary>
	public void BGShowAlpha()			// BG 등장시 반짝이는 효과
	{
		if(!m_BGWhite.activeSelf)
		{
			m_BGWhite.SetActive(true);
			
			m_BGTweenAlpha.from = 1.0f;
			m_BGTweenAlpha.to = 0.0f;
			m_BGTweenAlpha.duration = 0.5f;
			
			m_BGTweenAlpha.ResetToBeginning();
			m_BGTweenAlpha.PlayForward();
		}
		else
		{
			if( m_iBGAlphaIdx == 1 )
			{
				m_BGTweenAlpha.from = 0.0f;
				m_BGTweenAlpha.to = 1.0f;
				m_BGTweenAlpha.duration = 0.5f;
					
				m_BGTweenAlpha.ResetToBeginning();
				m_BGTweenAlpha.PlayForward();	
			}
			else if( m_iBGAlphaIdx == 2 )
			{
				m_BGTweenAlpha.from = 1.0f;
				m_BGTweenAlpha.to = 0.0f;
				m_BGTweenAlpha.duration = 0.25f;
					
				m_BGTweenAlpha.ResetToBeginning();
				m_BGTweenAlpha.PlayForward();	
			}
			else if( m_iBGAlphaIdx == 3 )
			{
				m_BGTweenAlpha.from = 0.0f;
				m_BGTweenAlpha.to = 1.0f;
				m_BGTweenAlpha.duration = 0.2f;
					
				m_BGTweenAlpha.ResetToBeginning();
				m_BGTweenAlpha.PlayForward();	
			}
			else if( m_iBGAlphaIdx == 4 )
			{
				m_BGTweenAlpha.from = 1.0f;
				m_BGTweenAlpha.to = 0.0f;
				m_BGTweenAlpha.duration = 0.2f;
					
				m_BGTweenAlpha.ResetToBeginning();
				m_BGTweenAlpha.PlayForward();	
			}
			else if( m_iBGAlphaIdx == 5 )
			{
				m_BGTweenAlpha.from = 0.0f;
				m_BGTweenAlpha.to = 1.0f;
				m_BGTweenAlpha.duration = 1.0f;
					
				m_BGTweenAlpha.ResetToBeginning();
				m_BGTweenAlpha.PlayForward();	
			}
			else
			{
				Invoke ("GoToNextScene",0.5f);	
			}
		}
		
		++m_iBGAlphaIdx;
	}
	
	void GoToNextScene()
	{
		// TipsScene is only recorded on DataManager; the scene actually loaded here is
		// LoadingScene.
		DataManager.GetInstance().m_bIsFromStory = true;
		DataManager.GetInstance().m_strNextSceneName = "TipsScene";
		Application.LoadLevel("LoadingScene");
	}
}
