/*
 * Plays flip-book animations by showing one GameObject of a named sequence at a time, hiding
 * frames through SetActive or through the Renderer's enabled flag. SequencialObject holds a
 * sequence's frames, frame rate, optional duration and a follow-on sequence name. The controller
 * hides every frame on Awake, optionally starts awakeSeq, and on each unpaused Update advances
 * frames by the elapsed time. SequenceToDeath destroys its object once the controller on it is no
 * longer playing.
 */
using UnityEngine;

public class SequenceToDeath : MonoBehaviour {

	private SequencialObjectController	soc;

	// Use this for initialization
	void Start () {
	
		soc = GetComponent<SequencialObjectController>();
	}
	
	// Update is called once per frame
	void Update () {
	
		// A controller that never starts or has finished makes this object destroy itself in the
		// next Update.
		if (!soc.isPlaying) {
			Destroy( this.gameObject );
		}
	}
}

//--------------------------------------------


[System.Serializable]
public class SequencialObject
{
	public string name;
	public GameObject[] objList;
	public bool loopable;
	/// <summary>
	/// Zero means no time limit; otherwise, once this many seconds pass, playback stops or moves to
	/// nextSeqName.
	/// </summary>
	public float duration;
	/// <summary>
	/// A value of zero or below is treated as 60 when frames advance.
	/// </summary>
	public int fps = 15;
	/// <summary>
	/// Empty means no follow-on sequence.
	/// </summary>
	public string nextSeqName = string.Empty;
}

public class SequencialObjectController : MonoBehaviour
{
	public GameObject defaultObj;
	public string awakeSeq;
	public bool controllBySetActive;
	
	public SequencialObject[] seqObjList;
	public SequencialObject curSeqObj;
	private int curObjectIndex;
	public GameObject curObj;

	private float time;
	private float totalTime;
	
	public bool isPlaying;
	private bool isPause;

	/// <summary>
	/// True only on Updates where the shown frame advanced.
	/// </summary>
	[HideInInspector] public
	bool objChanged;
	
	[HideInInspector] public
	string objName;
	
	[HideInInspector] public
	string seqObjName;
	
	void Awake(){
		
		foreach(var soj in seqObjList)
		{
			foreach(var o in soj.objList)
			{
				// Every frame of every sequence is hidden first, so at most the default or the
				// starting frame shows.
				ChangeVisible(o, false);
			}
		}
		
		if(defaultObj != null){
			ChangeVisible(defaultObj, true);
			curObj = defaultObj;
		}
		
		time = 0f;
		totalTime = 0;

		if(awakeSeq != string.Empty){
			PlaySequence( awakeSeq );
			isPlaying = true;
		} else {
			isPlaying = false;
		}
	}
	
	void Update()
	{
		if(isPause){
			return;
		}
		if(curSeqObj != null && isPlaying ){
			UpdateSequence();
		}
		
	}
	
	void UpdateSequence()
	{
		time += Time.deltaTime;
		totalTime += Time.deltaTime;
		
		// Once totalTime reaches a nonzero duration, playback stops and the next sequence starts
		// if one is named; the frame step below still runs in this same call.
		if(totalTime >= curSeqObj.duration && curSeqObj.duration != 0f ){
			
			isPlaying = false;
			if(curSeqObj.nextSeqName != string.Empty ){
				PlaySequence(curSeqObj.nextSeqName);
			}
		}
		
		float fps = curSeqObj.fps;
		if( fps <= 0){
			fps = 60f;
		}
		// For example, fps 15 gives about 0.0667 s per frame.
		float timePerAnimation = 1f / fps;

		if(time > timePerAnimation)
		{
			if(curSeqObj.loopable == false)
			{
				// A non-looping sequence at its last frame holds it if a duration is set, letting
				// the duration check end it; without a duration it moves on or stops at once.
				if(curObjectIndex == curSeqObj.objList.Length - 1)
				{
					if(curSeqObj.duration != 0f ){
						return;
					} else {
						if(curSeqObj.nextSeqName != string.Empty ){
							PlaySequence(curSeqObj.nextSeqName);
						} else{
							isPlaying = false;
						}
						return;
					}
				} else
				if(curSeqObj.objList.Length == 1 ){
					if( CheckVisible( curObj ) ){
						isPlaying = false;
						return;
					}
				}
			}
			
			ChangeVisible(curSeqObj.objList[curObjectIndex], false);

			// Skips several frames at once after a long frame, and keeps the leftover time so the
			// rate does not drift; a non-looping sequence stops at its last frame.
			int diff = Mathf.FloorToInt(time / timePerAnimation);
			curObjectIndex = curSeqObj.loopable ? (curObjectIndex + diff) % curSeqObj.objList.Length : Mathf.Min(curObjectIndex + diff, curSeqObj.objList.Length - 1);
			ChangeVisible(curSeqObj.objList[curObjectIndex], true);
			// Example: 0.15 s elapsed at 15 fps gives diff 2 and leaves about 0.017 s toward the
			// next frame.
			time -= (diff * timePerAnimation );

			objChanged = true;
			curObj = curSeqObj.objList[curObjectIndex];
			objName = curObj.name;
		}
		else {
			objChanged = false;
		}
	}
	
	public void PlaySequence(string seqName)
	{
		PlaySequence(seqName, 0.0f);
	}
	
	/// <summary>
	/// progress is a fraction of the sequence: with 8 frames, 0.5 starts at frame 4 with half the
	/// duration counted, and 1 wraps to frame 0. The loop does not stop at a match, so if names
	/// repeat the last matching sequence is used.
	/// </summary>
	public void PlaySequence(string seqName, float progress)
	{
		if ( defaultObj != null ){
			ChangeVisible (defaultObj, false);
		}
		
		bool isFound = false;
		foreach(var soj in seqObjList)
		{
			if(soj.name == seqName)
			{
				if(curObj != null ){
					ChangeVisible(curObj,false);
				}
				curSeqObj = soj;
				seqObjName = soj.name;
				time = 0f;
				totalTime = progress * curSeqObj.duration;
				
				curObjectIndex = Mathf.FloorToInt(soj.objList.Length*progress);
				curObjectIndex = curObjectIndex % curSeqObj.objList.Length;
				
				isPlaying = true;
				isPause = false;
				curObj = curSeqObj.objList[curObjectIndex];
				ChangeVisible(curSeqObj.objList[curObjectIndex], true);
				isFound = true;
			}
		}
		if(isFound == false){
			// An unknown name leaves the previous sequence in place, though defaultObj has already
			// been hidden.
			Debug.Log("Sequence Not Found! : " + seqName);
		}
	}

	public void PlaySequenceContinuity(string seqName)
	{
		// Does not restart when the requested sequence is already current.
		if (curSeqObj != null ){
			if( seqName == curSeqObj.name ){
				return;
			}
		}
		PlaySequence( seqName );
	}

	
	/// <summary>
	/// Restarts the current sequence from frame 0 and unpauses it.
	/// </summary>
	public void PlayCurrentSequence()
	{
		if(curSeqObj != null) {
			if(curObj){
				ChangeVisible(curObj,false);
			}

			time = 0f;
			totalTime = 0f;
			
			curObjectIndex = 0;
			
			isPlaying = true;
			isPause = false;
			curObj = curSeqObj.objList[curObjectIndex];
			ChangeVisible(curSeqObj.objList[curObjectIndex], true);
		}
	}
	
	/// <summary>
	/// Dereferences curSeqObj, so a sequence must have been started first.
	/// </summary>
	public void DisableSequence()
	{
		isPlaying = false;
		curObj = null;
		ChangeVisible( curSeqObj.objList[curObjectIndex], false);
	}
	public void PauseSequence(bool pause,int index)
	{
		SelectIndex(index);
		PauseSequence(pause);
	}

	public void PauseSequence(bool pause)
	{
		isPause = pause;
	}
	
	public void SelectIndex(int index)
	{	
		if(curObj != null ){
			ChangeVisible(curObj,false);
		}
		// index must lie within the current sequence's frame list.
		curObj = curSeqObj.objList[index];
		curObjectIndex = index;
		ChangeVisible(curSeqObj.objList[index],true);
	}

	public void ChangeSortingOrder(string layerName, int order){
		foreach(var soj in seqObjList)
		{
			foreach(var o in soj.objList)
			{
				o.GetComponent<Renderer>().sortingLayerName = layerName;
				o.GetComponent<Renderer>().sortingOrder = order;
			}
		}
	}

	public void RandomSequence()
	{
		// The integer Random.Range excludes its upper bound, so any sequence can be picked.
		SequencialObject soj = seqObjList[Random.Range(0,seqObjList.Length)];
		PlaySequence(soj.name);
	}
	

	
	/// <summary>
	/// CheckVisible reads the same flag chosen here, so both follow controllBySetActive.
	/// </summary>
	private void ChangeVisible(GameObject tgt, bool visible){
		if(controllBySetActive){
			tgt.SetActive(visible);
			return ;
		}
		
		
		tgt.GetComponent<Renderer>().enabled = visible;
	}
	
	private bool CheckVisible(GameObject tgt){
		bool visible=false;
		if(controllBySetActive){
			visible = tgt.activeSelf;
		} else {
			visible = tgt.GetComponent<Renderer>().enabled;
		}
		return visible;
	}
}
