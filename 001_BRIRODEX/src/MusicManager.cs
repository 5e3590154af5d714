/*
 * Keeps one background-music player alive across scene loads. On wake it reads the stored on/off
 * choice, spawns the chapter's music prefab from Resources as a child and plays its AudioSource.
 * It keeps that source's volume in m_fVolume as the target for later fade-ins. Fades are
 * coroutines that move the volume by 0.3 per second of scaled frame time, so going from 0.25 to
 * silence takes about 0.83 seconds. FadeOutLoadLevel fades out and steps through filler scenes,
 * unloading assets and collecting garbage between them, and OnLevelWasLoaded restarts the track
 * after each load.
 */
using System.Collections;
using System;
using UnityEngine;
using Holoville.HOTween;

public class MusicManager : MonoBehaviour {
	public GameObject m_Audio;
	private int ChapterMusic = 0;
	private AudioSource m_BGM;
	private bool m_PlayMusic = true;
	
	/// <summary>
	/// Target volume that fade-ins climb to; Awake takes it from the first prefab, and
	/// FadeIn(AsyncOperation, string) replaces it per scene.
	/// </summary>
	public float m_fVolume = 0f;
	private bool m_bWaitForFadeIn = false;
	public bool isRecording = false;
	
	void Start(){
		// The Cleanup loop lasts as long as this object, but StopAllCoroutines in FadeOutLoadLevel
		// ends it too.
		StartCoroutine(Cleanup());
	}
	/// <summary>
	/// Every 15.5 seconds of scaled time, forces a full collection and waits for finalizers; with
	/// Time.timeScale at 0 the wait never finishes.
	/// </summary>
	IEnumerator Cleanup(){
		while(true){
			yield return new WaitForSeconds(15.5f);
		    System.GC.Collect();
			
			System.GC.WaitForPendingFinalizers();
		}
	}
	void Awake(){
		DontDestroyOnLoad(this.gameObject);
		
		// A missing key keeps the default of music on; a stored 1 means on and any other value
		// means off.
		if(PlayerPrefs.HasKey("PlayMusic")){
			int toggle = PlayerPrefs.GetInt("PlayMusic");
			if(toggle == 1){
				m_PlayMusic = true;
			}else{
				m_PlayMusic = false;
			}
		}
		
		// ChangeMusic has to run before the next line, because m_BGM is only assigned inside it.
		ChangeMusic(1);
		m_fVolume = m_BGM.volume;

	}
	/// <summary>
	/// Stop then Play restarts the track from its beginning; when music is off the source is only
	/// stopped.
	/// </summary>
	public void Reset(){
		if(m_PlayMusic){
			
			m_BGM.Stop();
			m_BGM.Play();
		}else{
			
			m_BGM.Stop();
		}
		
		
	}
	public bool GetMusicToggle(){
		return m_PlayMusic;
	}
	/// <summary>
	/// Chapters 1, 2 and 3 load the Colonial, Egypt and Viking prefabs under Resources/Music; with
	/// bFadeOut the swap goes through FadeOutChange, otherwise the prefab is spawned at once.
	/// </summary>
	public void ChangeMusic(int Chapter, bool bFadeOut = false){

		if(bFadeOut){
			StartCoroutine(FadeOutChange(Chapter));
		}else{
			
			switch(Chapter){
			case 1: // Colonial
				m_Audio = Instantiate(Resources.Load("Music/Colonial") as GameObject) as GameObject;
				break;
			case 2: // Egypt
				m_Audio = Instantiate(Resources.Load("Music/Egypt") as GameObject) as GameObject;
				break;
			case 3: // Viking
				m_Audio = Instantiate(Resources.Load("Music/Viking") as GameObject) as GameObject;
				break;
			}
			m_Audio.gameObject.transform.parent = this.transform;
			m_BGM = m_Audio.GetComponent<AudioSource>();
			m_BGM.Play();
			
			// Play followed by Stop leaves the new source stopped while music is disabled;
			// ToggleMusic later starts it through Reset.
			if(!m_PlayMusic){
				m_BGM.Stop();
			}
		}
	}
	/// <summary>
	/// Fades the current track to zero, destroys its object, spawns the new chapter's prefab, then
	/// raises the new source toward m_fVolume and ends exactly on it.
	/// </summary>
	IEnumerator FadeOutChange(int Chapter){
		while(m_BGM.volume > 0f){
			m_BGM.volume -= .3f * Time.deltaTime;
			yield return null;
		}
		m_BGM.volume = 0f;
		
		
		
		
		m_BGM = null;
		Destroy(m_Audio);
		m_Audio = null;
		Debug.Log("Loading Chapter: " + Chapter);
		switch(Chapter){
		case 1: // Colonial
			m_Audio = Instantiate(Resources.Load("Music/Colonial") as GameObject) as GameObject;
			break;
		case 2: // Egypt
			m_Audio = Instantiate(Resources.Load("Music/Egypt") as GameObject) as GameObject;
			break;
		case 3: // Viking
			m_Audio = Instantiate(Resources.Load("Music/Viking") as GameObject) as GameObject;
			break;
		}
		m_Audio.gameObject.transform.parent = this.transform;
		m_BGM = m_Audio.GetComponent<AudioSource>();
		m_BGM.Play();
		
		if(!m_PlayMusic){
			m_BGM.Stop();
		}
		yield return null;
		while(m_BGM.volume < m_fVolume){
			m_BGM.volume += .3f * Time.deltaTime;
			yield return null;
		}
		m_BGM.volume = m_fVolume;
	}
	public void ToggleMusic(bool b_music){
		m_PlayMusic = b_music; 
		Reset();

		int toggle = 0;
		if(m_PlayMusic){
			toggle = 1;
		}
		Debug.Log("Music Int: " + toggle);
		PlayerPrefs.SetInt("PlayMusic",toggle);
		PlayerPrefs.Save();
	}
	public void FadeInMusic(AsyncOperation Loading, string SceneToLoad){
		StartCoroutine(FadeIn(Loading, SceneToLoad));
	}
	
	public void FadeInMusic(){
		
		StartCoroutine(FadeIn());
		
	}
	public void FadeOutMusic(){
		
		
		
		StartCoroutine(FadeOutNow());
		
		
	}
	/// <summary>
	/// Acts on the MusicManager found by the Music tag, not necessarily this instance; if that
	/// manager has no source the coroutine yields once and ends.
	/// </summary>
	IEnumerator FadeOutNow(){
		MusicManager BGM = GameObject.FindGameObjectWithTag("Music").GetComponent<MusicManager>();
		if(BGM.m_BGM != null){
			while(BGM.GetComponent<MusicManager>().m_BGM.volume > 0){
				BGM.GetComponent<MusicManager>().m_BGM.volume -= .3f * Time.deltaTime;
				yield return null;
			}
			BGM.GetComponent<MusicManager>().m_BGM.volume = 0f;
		}else{
			yield return null;
		}
	}
	IEnumerator FadeIn(){
		yield return null;
		while(m_BGM.volume < m_fVolume){
			m_BGM.volume += .3f * Time.deltaTime;
			yield return null;
		}
		m_BGM.volume = m_fVolume;
	}
	
	/// <summary>
	/// Waits for the async load, then picks the target volume by scene name. Exactly "Level 1-5"
	/// gives 0.07, other names containing "Level" give 0.25, and names containing "MissionScreen"
	/// give 0.15. That last check runs separately, so it wins when both words appear. Other scenes
	/// keep the old m_fVolume and are not restarted.
	/// </summary>
	IEnumerator FadeIn(AsyncOperation Loading, string scene){
		
	
		while(!Loading.isDone){
			yield return null;
		}
		if(scene == "Level 1-5"){
			m_fVolume = .07f;
			Reset();
		}else if(scene.Contains("Level")){
			m_fVolume = .25f;
			Reset();
		}
		if(scene.Contains("MissionScreen")){
			m_fVolume = .15f;
			Reset();
		}
		while(m_BGM.volume < m_fVolume){
			m_BGM.volume += .3f * Time.deltaTime;
			yield return null;
		}
		m_BGM.volume = m_fVolume;
		yield return Resources.UnloadUnusedAssets();
		
	}
	/// <summary>
	/// StopAllCoroutines cancels any fade already running, so it cannot work against the fade-out,
	/// and it also ends Cleanup.
	/// </summary>
	public void FadeOutLoadLevel(bool bLoadingScreen, string scene){
		StopAllCoroutines();
		StartCoroutine(FadeOut(bLoadingScreen, scene));
		
	}
	
	/// <summary>
	/// When isCleaning is false, logs the index and name of each named loaded texture; when it is
	/// true the scan runs but nothing is logged. The audio, animation and mesh versions below work
	/// the same way.
	/// </summary>
	private void ListLoadedTextures(bool isCleaning){
	    UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture2D));
	 
	    string logMsg = string.Empty;
	 
	    for(int i = 0;i<textures.Length;i++){
	        if(textures[i].name == string.Empty) continue;
	 
	        if(!isCleaning){
	            logMsg += i + ". " + textures[i].name + "\n";
	        }
	    }
	 
	    if(!isCleaning){
	        Debug.Log(logMsg);
	    }
	}
	
	private void ListLoadedAudio(bool isCleaning){
	    UnityEngine.Object[] audios = Resources.FindObjectsOfTypeAll(typeof(AudioClip));
	 
	    string logMsg = string.Empty;
	 
	    for(int i = 0;i<audios.Length;i++){
	        if(audios[i].name == string.Empty) continue;
	 
	        if(!isCleaning){
	            logMsg += i + ". " + audios[i].name + "\n";
	        }
	       
	    }
	 
	    if(!isCleaning){
	        Debug.Log(logMsg);
	    }
	}
	
	private void ListLoadedAnimations(bool isCleaning){
	    UnityEngine.Object[] animations = Resources.FindObjectsOfTypeAll(typeof(AnimationClip));
	 
	    string logMsg = string.Empty;
	 
	    for(int i = 0;i<animations.Length;i++){
	        if(animations[i].name == string.Empty) continue;
	 
	        if(!isCleaning){
	            logMsg += i + ". " + animations[i].name + "\n";
	        }
	       
	    }
	 
	    if(!isCleaning){
	        Debug.Log(logMsg);
	    }
	}
	
	private void ListLoadedMeshes(bool isCleaning){
	    UnityEngine.Object[] meshes = Resources.FindObjectsOfTypeAll(typeof(Mesh));
	 
	    string logMsg = string.Empty;
	 
	    for(int i = 0;i<meshes.Length;i++){
	        if(meshes[i].name == string.Empty) continue;
	 
	        if(!isCleaning){
	            logMsg += i + ". " + meshes[i].name + "\n";
	        }
	       
	    }
	 
	    if(!isCleaning){
	        Debug.Log(logMsg);
	    }
	}
	
	void Update(){
		if(Input.GetKeyDown(KeyCode.Space)){
			ListLoadedAtlases(false);
		}
	}
	/// <summary>
	/// Walks every named atlas in memory. Once tutorialComplete exists and no time raid is on, it
	/// unloads the texture of "Tutorial Atlas". When isCleaning is true it also sets to null the
	/// atlas of active sprites that use the atlas, except LoadingScene_Atlas and Tutorial_Atlas.
	/// </summary>
	void ListLoadedAtlases(bool isCleaning){
		UnityEngine.Object[] Atlas = (UnityEngine.Resources.FindObjectsOfTypeAll(typeof (UIAtlas)));
		UISprite[] sprites;
		
		string logMsg = string.Empty;
		
		for(int i = 0;i<Atlas.Length;i++){
			if(Atlas[i].name == string.Empty) continue;
			
			// The MissionController lookup runs only when tutorialComplete exists, and then the
			// scene must contain an object with that name.
			if(PlayerPrefs.HasKey("tutorialComplete") && !GameObject.Find("MissionController").GetComponent<MissionController>().m_bTimeRaid && Atlas[i].name == "Tutorial Atlas"){
				Resources.UnloadAsset((Atlas[i] as UIAtlas).texture);
			}
		
			if(!isCleaning){
				logMsg += i + ". " + Atlas[i].name + "\n";
			}
			
			sprites = NGUITools.FindActive<UISprite>();
			for(int j = 0; j < sprites.Length; j++){
		
				if(sprites[j].atlas == (Atlas[i] as UIAtlas)){
					if(sprites[j].atlas.name != "LoadingScene_Atlas" && sprites[j].atlas.name != "Tutorial_Atlas" && isCleaning){
						
						sprites[j].atlas = null;
					}
					
				}
				
			}
			
			
			
		}
		
		if(!isCleaning){
			Debug.Log(logMsg);
		}
		
		
	}

	void OnLevelWasLoaded(int level){
		Reset();
		if (m_bWaitForFadeIn) { 
			FadeInMusic(); 
			m_bWaitForFadeIn = false; 
		}
	}
	void ListLoadedObjects () {
	  
	    UnityEngine.Object[] allObjects = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
	 
	    string logMsg = string.Empty;
	 
	    for(int i = 0;i<allObjects.Length;i++){
	        if(allObjects[i].name == string.Empty) continue;
	 
	            logMsg += i + ". " + allObjects[i].name + " is of type: " + allObjects[i].GetType() + "\n";
	       
	    }
	 
	        Debug.Log(logMsg);
	}

	IEnumerator FadeOut(bool bLoadingScreen, string scene){
				// The parameter is overwritten here, so the branch that ends in LoadingScene is
				// the one that runs.
				bLoadingScreen = true; 
		
				GameObject BGM = GameObject.FindGameObjectWithTag("Music");
				if( BGM.GetComponent<MusicManager>() != null && m_BGM != null){
					while(BGM.GetComponent<MusicManager>().m_BGM.volume >0f){
							BGM.GetComponent<MusicManager>().m_BGM.volume -= .3f * Time.deltaTime;
						yield return null;
					}
					BGM.GetComponent<MusicManager>().m_BGM.volume = 0f;
	
					if(bLoadingScreen){
					ListLoadedAtlases(true);
					Application.LoadLevel("Blank");
					
					// Only the yielded unloads are awaited; the unyielded calls start an unload
					// and move on at once.
					yield return Resources.UnloadUnusedAssets();
					
				    
	                System.GC.Collect();

					ListLoadedAtlases(true);
					Application.LoadLevel("Blank2");
					Resources.UnloadUnusedAssets();
				    
	                System.GC.Collect();

					Application.LoadLevel("Blank");
					Resources.UnloadUnusedAssets();
				    
	                System.GC.Collect();
					
	                System.GC.WaitForPendingFinalizers();

					ListLoadedAtlases(true);
	             
					Application.LoadLevel("LoadingScene");
					yield return Resources.UnloadUnusedAssets();

	                System.GC.Collect(0);

					ListLoadedAtlases(true);
					}else {
					ListLoadedAtlases(true);
					Application.LoadLevel("Blank");
					
					yield return Resources.UnloadUnusedAssets();
					
				    
	                System.GC.Collect();
					
					ListLoadedAtlases(true);
					Application.LoadLevel("Blank2");
					Resources.UnloadUnusedAssets();
				    
	                System.GC.Collect();
					
					ListLoadedAtlases(true);
					Application.LoadLevel("Blank");
					Resources.UnloadUnusedAssets();
				    
	                System.GC.Collect();
					
	                System.GC.WaitForPendingFinalizers();
					
					// Set before the final load so that OnLevelWasLoaded fades the music in for
					// the destination scene.
					m_bWaitForFadeIn = true;
					
					ListLoadedAtlases(true);
					Application.LoadLevel(scene);
					
	                yield return Resources.UnloadUnusedAssets();
					
				    
	                System.GC.Collect(0);
					
					ListLoadedAtlases(true);
					}
				}
	}
	
	
}
