/*
 * Holds references to the UI parts of one skill entry under a root GameObject: icon, name, and a
 * button with its image, icon, value text and description. The constructor looks all of them up
 * once by child path.
 */
using System;
using Peldatia.FirmWare;
using Peldatia.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EventArg = System.EventArgs;
namespace Peldatia.Game{
    public class RiotSkillItem{
        public GameObject root;
        public Image icon;
        public TextMeshProUGUI name;

        public EventAdaptor btn;
        public Image btnImg;
        public Image btnIcon;
        public TextMeshProUGUI btnText;
        public TextMeshProUGUI btnDes;

        /// <summary>
        /// The button's EventAdaptor and Image are both on the "Btn" child. The value text and its
        /// icon sit under "Btn/Value", and the description sits at "Btn/Text(TMP)".
        /// </summary>
        public RiotSkillItem(GameObject go){
            root = go;
            icon = root.FindByType<Image>("Icon");
            name = root.FindByType<TextMeshProUGUI>("Name");
            btn = root.FindByType<EventAdaptor>("Btn");
            btnImg = root.FindByType<Image>("Btn");
            btnDes = root.FindByType<TextMeshProUGUI>("Btn/Text(TMP)");
            btnIcon = root.FindByType<Image>("Btn/Value/icon");
            btnText = root.FindByType<TextMeshProUGUI>("Btn/Value");
             
        }
    }
}
