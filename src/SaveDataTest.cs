using UnityEngine;

public class SaveDataTest : MonoBehaviour {
	public LocalizeSystem.Language languageSetting;
	public string[] purchasedItemList;
	public string purchaseItem;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Writes through the SaveDataManager property, so persistence depends on that setter.
	/// </summary>
	public void SaveLanguageSetting(){
		SaveDataManager.Instance.LanguageSetting = languageSetting;
	}
	
	public void Load(){
		languageSetting = SaveDataManager.Instance.LanguageSetting;
	}
}
