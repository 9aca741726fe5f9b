/*
 * Queues dialog requests and shows them one at a time through DialogWindow. Show creates this
 * object from the Menu/DialogWindowHavingQueue resource when needed and enqueues the request. On
 * each Update, the oldest queued request is shown once DialogWindow is no longer showing, so a
 * queued request never replaces a dialog that is still on screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// DialogMessageの表示キューバージョン
public class DialogWindowHavingQueue : SingletonMonoBehaviour<DialogWindowHavingQueue>
{
    public class DialogElement
    {
        public string title;
        public string message;
        public string[] buttonLabels;
        public DialogWindow.DialogType type;
        public Action<bool> onResult;
    }

    public Queue<DialogElement> dialogQueue = new Queue<DialogElement>();

    public static void Show(string title, string message, string[] buttonLabels, DialogWindow.DialogType type, Action<bool> onResult)
    {
        if (instance == null)
        {
            var prefab = Resources.Load("Menu/DialogWindowHavingQueue");
            GameObject dialogObject = (GameObject)Instantiate(prefab);
            instance = dialogObject.GetComponent<DialogWindowHavingQueue>();
            prefab = null;
            Resources.UnloadUnusedAssets();
        }

        DialogElement element = new DialogElement();
        element.title = title;
        element.message = message;
        element.buttonLabels = buttonLabels;
        element.type = type;
        element.onResult = onResult;

        Instance.dialogQueue.Enqueue(element);
    }

    void Update()
    {
        if(DialogWindow.Instance == null) { DialogWindow.MakeInstance(); }

        // Shows at most one element per frame, first in first out; a dialog opened directly with
        // DialogWindow.Show also holds back the queue until it closes.
        if(dialogQueue.Count != 0 && !DialogWindow.Instance.Showing)
        {
            var element = dialogQueue.Dequeue();
            DialogWindow.Show(element.title, element.message, element.buttonLabels, element.type, element.onResult);
        }
    }
}
