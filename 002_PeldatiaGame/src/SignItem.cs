/*
 * Holds the parts of one list cell, looked up under its root object by child path and component
 * type, together with an optional tween sequence. The constructor resolves the Done, Name, Icon,
 * Desc and Dialog children, and the DialogTx text under Dialog.
 */
using System;
using DG.Tweening;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;
using Object = System.Object;
using Random = UnityEngine.Random;


namespace Peldatia.Game
{
    public class SignItem
    {
        public GameObject root;
        public Image itemBg;
        public GameObject doneObj;
        public TextMeshProUGUI name;
        public Image itemIcon;
        public EventAdaptor btn;
        public TextMeshProUGUI itemName;
        
        public GameObject dialog;
        public TextMeshProUGUI dialogText;
        public Sequence sequence;

        public SignItem(GameObject root)
        {
            this.root = root;
            this.itemBg = root.GetComponent<Image>();
            this.doneObj = root.FindByPath("Done");
            
            this.name = root.FindByType<TextMeshProUGUI>("Name");
            this.itemIcon = root.FindByType<Image>("Icon");
            this.btn = root.GetComponent<EventAdaptor>();
            this.itemName = root.FindByType<TextMeshProUGUI>("Desc");
            this.dialog = root.FindByPath("Dialog");
            this.dialogText = dialog.FindByType<TextMeshProUGUI>("DialogTx");
        }

        /// <summary>
        /// Kill(true) completes the sequence before killing it, so the cell is left in the tween's
        /// final state. Does nothing when no sequence is set.
        /// </summary>
        public void ClearTween()
        {
            if (this.sequence != null)
            {
                this.sequence.Kill(true);
                this.sequence = null;
            }
        }
    }
}
