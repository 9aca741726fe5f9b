/*
 * Serializable record of the review prompt state for one version, with dates stored as OLE
 * Automation doubles from DateTime.ToOADate.
 */
using UnityEngine;

[System.Serializable]
public class ReviewInfo
{
	// 最小バージョン単位
    public string version;
	// 初回起動日
    public double firstUseDate;
	// 対象バージョンでの起動回数
    public int useCount;
	// 対象バージョンで評価を行ったか
    public bool ratedCurrentVersion; 
	// 対象バージョンで，「やめておく」を押したか
    public bool declinedCurrentVersion;
	// 「あとで評価する」を押した日
    public double reminderStartDate;

    public static ReviewInfo CreateFromVersion(string version)
    {
        ReviewInfo info = new ReviewInfo();
        info.version = version;
        // This is today's date at midnight, so ReviewDialog's day spans come out as whole days.
        info.firstUseDate = System.DateTime.Today.ToOADate();
        info.useCount = 1;
        info.ratedCurrentVersion = false;
        info.declinedCurrentVersion = false;
        info.reminderStartDate = 0;

        return info;
    }
}
