/*
 * Sets the banner image to androidBanner when the object starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreBannerSwitch : MonoBehaviour 
{
	[SerializeField] Image bannerImage;
	[SerializeField] Sprite iOSBanner;
	[SerializeField] Sprite androidBanner;
	
	void Start ()
	{
		bannerImage.sprite = androidBanner;
	}
	
}
