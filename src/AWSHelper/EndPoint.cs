/*
 * Maps the supported regions to SDK region endpoints by system name.
 */
using Amazon;
using AWSHelper;

namespace AWSHelper
{
	/// <summary>
	/// Aws アクセスポイントのラップクラス
	/// </summary>
	public class EndPoint
	{
		public enum Region {
        	USEast1, 			// バージニア北部
        	APNortheast1, 		// アジアパシフィック (東京)
    	}

		/// <summary>
		/// AWSのアクセスポイント と リージョン対応
		/// </summary>
		public static string[] EndPointName = {"us-east-1", "ap-northeast-1"};

		/// <summary>
		/// リージョンのアクセスポイント取得
		/// </summary>
		/// <returns>The region endpoint.</returns>
		/// <param name="region">Region.</param>
		public static RegionEndpoint GetRegionEndpoint (Region region) {
            // The enum value indexes EndPointName, so both must stay in the same order;
            // APNortheast1 is 1 and yields "ap-northeast-1".
            return RegionEndpoint.GetBySystemName(EndPointName[(int)region]);
        }
	}
}
