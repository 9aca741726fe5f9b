using UnityEngine;
using AWSHelper;

public class S3Test : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void ButtonPush(){
		Debug.Log("Push !!");

		// The returned object's behaviour lives in AWSManager; the bucket name and 100 are passed
		// through unchanged.
		var s3 = AWSManager.Instance.createS3("sample-bucket-main",100);
		s3.DownloadAndSave("AssetBundle/iOS/work_bakery-ios-1.0.0","/Users/sampleuser/Downloads/assets/testasset",
			(result)=>{
				Debug.Log("callback:"+result);
				return;
			});
	}
}
