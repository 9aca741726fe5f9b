/*
 * Represents one round's house. On Start it hides the thief behind one random door, after clearing
 * the flag on every other door. During CHASE, once the house has scrolled past X −20, it asks
 * PoliceMain to remove it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoliceTheifHouse : MonoBehaviour {
	
    PoliceMain main;
    
    const float MIN_XPOS_OUT_OF_SCREEN = -20;

    public PoliceTheif theif { get { return _theif; }}
    [SerializeField]
    private PoliceTheif _theif;

    List<PoliceTheifHouseDoor> doorList;


	// Use this for initialization
	void Start () {
        main = FindObjectOfType<PoliceMain>();
        doorList = new List<PoliceTheifHouseDoor>();
        // Only active child doors are collected, because GetComponentsInChildren skips inactive
        // objects by default.
        doorList.AddRange(GetComponentsInChildren<PoliceTheifHouseDoor>());
        SetPlaceWhereTheifIs();
	}
	
	// Update is called once per frame
    void Update () {
        switch (main.state) {
            case PoliceMain.SceneState.BEGIN: {
                break;
            }
            case PoliceMain.SceneState.INVESTIGATION: {
                break;
            }
            case PoliceMain.SceneState.FIND: {
                break;
            }
            case PoliceMain.SceneState.CHASE: {
                DestroyAtOutOfScreen();
                break;
            }
            case PoliceMain.SceneState.CATCH: {
                break;
            }
            case PoliceMain.SceneState.RESULT: {
                break;
            }
        }
	}

    /// <summary>
    /// 画面外にでたら破棄
    /// </summary>
    void DestroyAtOutOfScreen() {
        if (transform.position.x < MIN_XPOS_OUT_OF_SCREEN) {
            // ClearHouse destroys this house and takes it out of bgObjList, so the ClearHouse call
            // from CHANGE later finds nothing to clear.
            main.ClearHouse();
        }
    }

    void SetPlaceWhereTheifIs() {
        foreach (PoliceTheifHouseDoor door in doorList) {
            door.isInTheif = false;
        }
        doorList.GetRandomOne().isInTheif = true;
    }
}
