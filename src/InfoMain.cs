/*
 * Drives the info screen. On start it plays the top BGM and writes "ver." plus the bundle version.
 * Every frame it reads the current page from the scroll view to highlight one page indicator and
 * to show or hide the arrow buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoMain : MonoBehaviour
{
    [SerializeField] ScrollRectCustom scroll;
    [SerializeField] Image[] pageIndicators;

    #region ArrowBtn-------------

    [SerializeField] GameObject arrowBtnL;
    [SerializeField] GameObject arrowBtnR;

    #endregion

    #region Version----------------

    [SerializeField] Text versionText;
    [SerializeField] PlayerSettingObject playerSetting;

    #endregion

    // Use this for initialization
    void Start ()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(AudioManager.BGM.ID.BGM_top);

        SetupVersionText();
    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdatePageIndicator();
        UpdateArrowBtns();
    }

    private void UpdatePageIndicator()
    {
        int currentPageNumber = scroll.GetCurrentPageIndex(0);
        for (int i = 0; i < pageIndicators.Length; i++)
        {
            // The current page is opaque white and the others are white at 30% alpha; a page index
            // outside the indicator range leaves every indicator dimmed.
            pageIndicators[i].color = (i == currentPageNumber) ? Color.white : new Color(1, 1, 1, 0.3f); 
        }
    }

    private void UpdateArrowBtns()
    {
        int currentPageNumber = scroll.GetCurrentPageIndex(0);
        if (currentPageNumber == 0)
        {
            arrowBtnL.SetActive(false);
        }
        else
        {
            arrowBtnL.SetActive(true);
        }

        // The last page is taken as the indicator count minus one, so the number of indicators
        // must match the number of pages for the right arrow to hide correctly.
        if (currentPageNumber == pageIndicators.Length - 1)
        {
            arrowBtnR.SetActive(false);
        }
        else
        {
            arrowBtnR.SetActive(true);
        }
    }

    private void SetupVersionText()
    {
        versionText.text = "ver." + playerSetting.bundleVersion;
    }
}
