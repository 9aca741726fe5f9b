/*
 * Shows the grade or error text above the pan. Start stores the starting position and clears the
 * text. Appear restarts from that position and eases up one unit. After a success, Update picks a
 * random colour from colors every twinkleInterval seconds until Dissapear clears the text and
 * resets it to white.
 */
using System.Collections.Generic;
using UnityEngine;

public class CookResultText : MonoBehaviour {

    private TextMesh tm;
    private EaserMove em;
    private Vector3 defPos;

    bool isSuccess;

    [SerializeField]
    private float twinkleInterval;

    private float elapsedSeconds;

    [SerializeField]
    private List<Color> colors;

	// Use this for initialization
	void Start () {
        tm = GetComponent<TextMesh>();
        em = GetComponent<EaserMove>();
        defPos = transform.position;
        Dissapear();

    }
	
	// Update is called once per frame
	void Update () {
		
        if (!isSuccess) return;

        elapsedSeconds += Time.deltaTime;

        if(elapsedSeconds>twinkleInterval)
        {
            elapsedSeconds = 0;
            tm.color = colors.GetRandomOne();
        }
        

	}

    public void Appear(string result, bool success)
    {
        tm.text = result;
        transform.position = defPos;
        em.EaseMove(defPos + Vector3.up);
        isSuccess = success;

    }

    public void Dissapear()
    {
        tm.text = string.Empty;
        isSuccess = false;
        tm.color = Color.white;
    }
}
