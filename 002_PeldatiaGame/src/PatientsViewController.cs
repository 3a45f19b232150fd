/*
 * Wraps the widgets of one patient list entry and its per-attribute progress bars, and declares
 * the red-dot event for the patients view. PatientsInfoItem looks up its child components by name
 * once, in its constructor, and then builds one PatientSlider per status attribute, so callers
 * reach each bar through sliders keyed by attribute. PatientSlider holds one bar's parts and
 * toggles its ping markers. PatientsViewSpRedDotEvent turns its count into a single matcher entry
 * when InitRedPointData runs.
 */
using System;
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Peldatia.Fsm;
using UnityEngine.EventSystems;

namespace Peldatia.Game
{
    public class PatientsInfoItem
    {
        public GameObject root;
        public Image rootBg;
        public Image icon;
        public Image lvIcon;
        public TextMeshProUGUI name;
        public Image nameBg;
        public TextMeshProUGUI count;
        public TextMeshProUGUI graduationCount;
        public EventAdaptor btnDetails;
        public EventAdaptor btnSummary;

        /// <summary>
        /// Filled only by SetSlider during construction, with one entry per attribute in
        /// tAttribute.GetstutasAttribute.
        /// </summary>
        public Dictionary<tAttribute, PatientSlider> sliders = new Dictionary<tAttribute, PatientSlider>();

        public PatientsInfoItem(GameObject go)
        {
            root = go;
            rootBg = go.GetComponent<Image>();
            icon = go.FindByType<Image>("Icon");
            lvIcon = go.FindByType<Image>("Level");
            name = go.FindByType<TextMeshProUGUI>("Name");
            nameBg = go.FindByType<Image>("BackGround");
            count = go.FindByType<TextMeshProUGUI>("PatientCount");
            graduationCount = go.FindByType<TextMeshProUGUI>("GraduationCount");
            btnDetails = go.FindByType<EventAdaptor>("BtnDetails");
            btnSummary = go.FindByType<EventAdaptor>("BtnSummary");

            SetSlider(go);
        }

        void SetSlider(GameObject parent)
        {
            // Each attribute gets its own copy of the TranSlider/Slider template, activated and
            // skinned with that attribute's icon and fill sprites; Dictionary.Add throws if the
            // same attribute appears twice.
            foreach (var item2 in tAttribute.GetstutasAttribute)
            {
                var obj = parent.FindByPath("TranSlider/Slider").Clone();
                obj.SetActivate(true);
                var patientSlider = new PatientSlider(obj);
                sliders.Add(item2, patientSlider);
                patientSlider.icon.sprite = AtlasMgr.GetSprite(item2.iconAct);
                patientSlider.sliderFill.sprite = AtlasMgr.GetSprite(item2.progress);
            }
        }
    }

    public class PatientSlider
    {
        public GameObject root;
        public Image icon;
        public Slider slider;
        public Image sliderBg;
        public Image sliderFill;
        public GameObject ping;
        public GameObject pingIcon;

        public PatientSlider(GameObject go)
        {
            root = go;
            icon = go.FindByType<Image>("Icon");
            slider = go.FindByType<Slider>("Slider");
            sliderBg = go.FindByType<Image>("Slider/Background");
            sliderFill = go.FindByType<Image>("Slider/Fill Area/Fill");
            ping = go.FindByPath("Ping");
            pingIcon = go.FindByPath("PingIcon");
        }

        /// <summary>
        /// Shows or hides the ping and its icon together, so the two markers always match.
        /// </summary>
        public void SetPing(bool isPing)
        {
            ping.SetActivate(isPing);
            pingIcon.SetActivate(isPing);
        }
    }

    public class PatientsViewSpRedDotEvent : RedPointEvent
    {
        public long count;
        /// <summary>
        /// count is copied into the tuple when this runs, so it must be set beforehand; later
        /// changes to the field do not reach the matcher list.
        /// </summary>
        public override void InitRedPointData()
        {
            CurrentMatcherPairs = new List<Tuple<List<Tuple<string, int, int>>, long>>
            {
                new Tuple<List<Tuple<string, int, int>>, long>
                (
                    new List<Tuple<string, int, int>>
                    {
                        new Tuple<string, int, int>("PatientsViewSpRedDot", (int)RedPointType.Common, (int)DataTypeDefine.IntType)
                    },
                    count
                )
            };
        }
    }
}
