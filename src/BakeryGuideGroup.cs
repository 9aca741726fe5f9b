using UnityEngine;

/// <summary>
/// ガイドを含んだパンごとの親オブジェクトにつける
/// </summary>
public class BakeryGuideGroup : MonoBehaviour {

    private BakeryGuideDot[] dots;

    // 光ってないドットの数
    public int remainDotsNum = 0;

    public BreadType breadType;

    // Use this for initialization
    void Start() {
        // Collected once at start; dots added later are not counted.
        dots = GetComponentsInChildren<BakeryGuideDot>();
        remainDotsNum = dots.Length;
    }
    
    // Update is called once per frame
    void Update() {

        // ドットが何個光ってないかカウント
        int remainCount = 0;
        foreach (BakeryGuideDot dot in dots) {
            if (dot.isActive) {
                remainCount++;
            }
        }
        remainDotsNum = remainCount;
    }
}
