/*
 * Drives the patient detail panel: a persistent FollowPatientEvent handler records the chosen
 * patient, index and zoom, then opens the system. Startup then creates the view once or reuses it,
 * points the camera and a selection effect at the patient, selects the info tab and starts a
 * repeating tick. The tick replaces a patient whose entity has gone, refreshes the status icon
 * and, on the state tab, the attribute bars. The left and right buttons step through the Prison
 * entities with wraparound and close the panel when none remain. Exiting releases the effect,
 * tick, camera target and sliders.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Peldatia.Base;
using Peldatia.FirmWare;
using Peldatia.Framework;
using Peldatia.Game.Tables;

namespace Peldatia.Game
{
	public class PatientDetailController : Controller
	{
		PrisonModel _prisonModel;
		UIPatientDetailView _uiPatientDetailView;
		/// <summary>
		/// The patient on display; it can be replaced by navigation or by CheckPatientNull when its
		/// GameObject is gone.
		/// </summary>
		EntityPrison _patient;
		/// <summary>
		/// Position of _patient in the Prison entity list, used as the start point for next and
		/// previous.
		/// </summary>
		int _index;
		CameraZoomType _cameraZoomType;
		/// <summary>
		/// 0 is the info tab and 1 is the state tab; -1 means no tab is selected yet.
		/// </summary>
		int _tabIndex;
		Effect _selectEffect;
		List<PatientDtTab> _patientDtTabs;
		/// <summary>
		/// Status attribute types from tAttribute; only these are shown in the low items. The field
		/// is set on open and nulled on exit.
		/// </summary>
		IReadOnlyList<Attributes> _tempAttributes;
		TickInfoBase _detailTick;
		/// <summary>
		/// Filled with exactly three items by SetLowItems, which matches the cap of three in
		/// UpdateLowItems.
		/// </summary>
		List<PatientLowItem> _patientLowItems = new(3);

		public override void OnRegisterPersistentEvent()
		{
			base.OnRegisterPersistentEvent();

			EventEmitter.Register(typeof(FollowPatientEvent), NotifyFollowPatient);
		}
		
		public override void OnStartup(int startupParam)
		{
			base.OnStartup(startupParam);
			
			_prisonModel = GamePlayer.GetModel<PrisonModel>();


			OpenPatientDetailView();
			
		}

		void OpenPatientDetailView()
		{
			// The view is kept after exit and only hidden, so a reopen skips creation and
			// InitUIPatientDetailView. Handlers are then never added twice.
			if (_uiPatientDetailView != null)
			{
				this.FollowPatient();
				this.ChangePage(0);
				StartStateTick();
				UIManager.ShowView(_uiPatientDetailView.Uuid);
				return;
			}

            UIManager.CreateView(eVIEW_ID.PATIENTS_DETAIL_VIEW, (view) =>
			{
				_uiPatientDetailView = view as UIPatientDetailView;
				InitUIPatientDetailView();
				this.FollowPatient();
				this.ChangePage(0);
				StartStateTick();
				UIManager.ShowView(_uiPatientDetailView.Uuid);
			});

        }
		void InitUIPatientDetailView()
		{
			_uiPatientDetailView.btn_close.onPointerClick += (a, b) =>
			{
				AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
				ControllerManager.ExitSystem(SystemEntry.PatientDetailController);

            };

			UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiPatientDetailView.btn_up);

			_uiPatientDetailView.btn_up.onPointerClick += (a, b) =>
			{
				AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
				// Toggles between NormalZoom and MinZoom; FollowPatient then sends the new zoom
				// and its offset to the camera.
				_cameraZoomType = _cameraZoomType == CameraZoomType.NormalZoom? CameraZoomType.MinZoom : CameraZoomType.NormalZoom;
				this.FollowPatient();
			};

            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiPatientDetailView.btn_left);

			_uiPatientDetailView.btn_left.onPointerClick += (a, b) =>
			{
				AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
				// PreviousPatient may exit the system when no residents remain, so
				// RefreshUIPatientDetailView runs only while the system is still open.
				this.PreviousPatient();
				if (ControllerManager.SystemIsOpened(SystemEntry.PatientDetailController))
					this.RefreshUIPatientDetailView();
            };
            UIHelper.AddScaleAniAndImageAni2UIEventAdaptor(_uiPatientDetailView.btn_right);
            _uiPatientDetailView.btn_right.onPointerClick += (a, b) =>
            {
				AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
				this.NextPatient();
				if (ControllerManager.SystemIsOpened(SystemEntry.PatientDetailController))
					this.RefreshUIPatientDetailView();
            };
			

			// tab
			PatientDtTab tabInfo = new(_uiPatientDetailView.btn_info.gameObject);
			tabInfo.btn.onPointerClick += (a, b) =>
			{
				AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
				ChangePage(0);
			};

			PatientDtTab tabState = new(_uiPatientDetailView.btn_state.gameObject);
			tabState.btn.onPointerClick += (a, b) =>
			{
				AudioT.PlayGeneralAudio(4, AudioChannel.Ui);
				ChangePage(1);
			};

			// List order matches the page indices, so ChangePage(i) highlights _patientDtTabs[i].
			this._patientDtTabs = new() { tabInfo, tabState};

			SetLowItems();
        }
		
		void RefreshUIPatientDetailView()
		{
			PrisonData data = _patient.PrisonData;
			_uiPatientDetailView.tx_name.text = LanguageUtility.ToWords(data.nameId);

			// Any other index, such as -1, updates only the name.
			switch (_tabIndex)
			{
				case 0:
					OpenInfoTab(data);
					break;
				case 1:
					OpenStateTab(data);
					break;
			}
		}

		void OpenInfoTab(PrisonData prisonData)
		{
			tPatient tPatient = Table<Tables.tPatient>.FindItemByID(prisonData.tPatientId);

            LoaderMgr.LoadAsync(tPatient.statusImage, LoadingSetting.Instance.GetLoadUi, LoaderMgr.Channel.UI, LoaderMgr.Priority.HIGHT_PRIORITY, false, (code, obj) =>
			{
				if (obj != null)
				{
					Texture2D texture2D = obj as Texture2D;
					_uiPatientDetailView.raw_photo.texture = texture2D;
                }
			},
			null, float.MaxValue);

			_uiPatientDetailView.tx_desc.text = LanguageUtility.ToWords(prisonData.descId);

			// Worked example: out_time 10 and sleepDays 4 give 0.4, shown as "40%", with 6 days
			// left.
			float outTime = (float)tPatient.out_time;
			ulong ctoalSleepDay = prisonData.sleepDays;
			float led = (float)ctoalSleepDay / outTime;
			_uiPatientDetailView.slider_info.value = led;
			_uiPatientDetailView.tx_sliderValue.text = $"{(led * 100f):F0}%";

			// Clamps the days left at 0 once sleepDays exceeds out_time.
			float remander = outTime - (float)ctoalSleepDay < 0f ? 0f : (outTime - (float)ctoalSleepDay);
			_uiPatientDetailView.tx_sleepDay.text = string.Format(LanguageUtility.ToWords(31306), $"{remander:F0}");

			_uiPatientDetailView.go_page02.SetActive(false);
			// Sliders exist only for the state tab, so their clones are destroyed when the info
			// tab opens.
			ClearSlider();
			_uiPatientDetailView.go_page01.SetActive(true);

			UpdateBuffs();
		}

		void OpenStateTab(PrisonData prisonData)
		{
            tPatient tPatient = Table<Tables.tPatient>.FindItemByID(prisonData.tPatientId);

            SetSlider(_uiPatientDetailView.tran_slider.gameObject);

			_uiPatientDetailView.go_page02.SetActive(true);
			_uiPatientDetailView.go_page01.SetActive(false);

			_uiPatientDetailView.img_level.sprite = AtlasMgr.GetSprite(_uiPatientDetailView.ViewName, tPatient.statusHeadIcon);
            switch (tPatient.rank)
			{
				case ERankLevel.Low:
					_uiPatientDetailView.tx_levelName.text = LanguageUtility.ToWords(31301);
					break;
				case ERankLevel.Medium:
					_uiPatientDetailView.tx_levelName.text = LanguageUtility.ToWords(31302);
					break;
				case ERankLevel.High:
					_uiPatientDetailView.tx_levelName.text = LanguageUtility.ToWords(31303);
					break;
				// Any other rank shows the same label as Low.
				default:
                    _uiPatientDetailView.tx_levelName.text = LanguageUtility.ToWords(31301);
                    break;

            }
			UpdateLowItems();
			UpdateSlider();
        }

		/// <summary>
		/// Enables the marker when the prison model reports a low attribute for this patient.
		/// </summary>
		void UpdateStateRd()
		{
			_uiPatientDetailView.img_stateRd.enabled = _prisonModel.HasLowAttribute(_patient.PrisonData);
        }

		// 更新buff
		void UpdateBuffs()
		{
			var buffs = _patient.AttachBuffs;
			int buffIndex = 0;
			// Passing true also collects inactive images, so slots hidden earlier are reused.
			Image[] buffImages = _uiPatientDetailView.go_buffs.GetComponentsInChildren<Image>(true);
			if (buffs != null)
			{
				for (int j = 0; j < buffs.Count; j++)
				{
					if (buffs[j].BuffConfig.display) // 配置是否显示
					{
						buffIndex++;
						Image buffImage = null;
						// When there are more displayed buffs than images, buffImages[0] is
						// cloned. That needs at least one child Image. With 2 images and 3 shown
						// buffs, the third is a clone.
						if (buffImages.Count() < buffIndex)
						{
							buffImage = buffImages[0].gameObject.Clone().GetComponent<Image>();
						}
						else
						{
							buffImage = buffImages[buffIndex - 1];
						}
						buffImage.sprite = AtlasMgr.GetSprite(buffs[j].BuffConfig.icon);
						buffImage.gameObject.SetActivate(true);
					}
				}

				// Collected again so that new clones count, and every slot past the number shown
				// is hidden.
				buffImages = _uiPatientDetailView.go_buffs.GetComponentsInChildren<Image>(true);
				for (int i = buffIndex; i < buffImages.Count(); i++)
				{
					buffImages[i].gameObject.SetActivate(false);
				}
			}
			else
			{
				foreach (var item in buffImages)
				{
					item.gameObject.SetActivate(false);
				}
			}
        }

		/// <summary>
		/// One bar per status attribute, keyed by its table row, created by SetSlider and destroyed
		/// by ClearSlider.
		/// </summary>
		Dictionary<tAttribute, PatientSlider> _sliders = new();
		void SetSlider(GameObject parent)
		{
            // Creates bars only for keys not yet present, so switching back to the state tab does
            // not duplicate them.
            foreach (var item in tAttribute.GetstutasAttribute)
            {
				if (_sliders.ContainsKey(item) == false)
				{
					GameObject go = parent.FindByPath("Slider").Clone();
					go.SetActivate(true);
					PatientSlider patientSlider = new PatientSlider(go);
					_sliders.Add(item, patientSlider);
					patientSlider.icon.sprite = AtlasMgr.GetSprite(item.iconAct);
					patientSlider.sliderFill.sprite = AtlasMgr.GetSprite(item.progress);
                }
            }
        }

		void ClearSlider()
		{
			// Walks ElementAt from the end and clears the dictionary only after all roots are
			// destroyed.
			for (int i = _sliders.Count - 1; i >= 0; i--) 
			{
				LoaderMgr.DestorySync(_sliders.ElementAt(i).Value.root);
            }

			_sliders.Clear();
		}

		void UpdateSlider()
		{
			Dictionary<Attributes, (long currentValue, long maxValue, long initValue, long p)> pairs = _patient.GetAllProperty();
			
            foreach (var keyVP in _sliders)
			{
				var staType = keyVP.Key;
				// An attribute the patient does not report shows an empty bar.
				if (pairs.ContainsKey(staType.type) == false)
				{
					keyVP.Value.slider.value = 0;
					continue;
				}

				float maxValue = pairs[staType.type].maxValue;
				float currentValue = pairs[staType.type].currentValue;
                keyVP.Value.slider.value = currentValue / maxValue;
				// The warning is set below 30 percent: 25 of 100 gives 0.25, so it is on.
				keyVP.Value.SetPing(currentValue / maxValue < 0.3f);
            }
        }

		void SetLowItems()
		{
			for (int i = 0; i < 3; i++)
			{
				GameObject go = _uiPatientDetailView.tran_low.GetChild(0).gameObject.Clone();
				go.SetActivate(true);
				PatientLowItem patientLowItem = new PatientLowItem(go);
				this._patientLowItems.Add(patientLowItem);
			}
		}
		
		void UpdateLowItems()
		{
			// Sorts every property from the lowest value-to-max ratio upward, so the weakest
			// status attributes fill the three items first.
			var sortedPairs = _patient.GetAllProperty().OrderBy(kvp => (float)kvp.Value.value / kvp.Value.max); 
			int index = 0;
            foreach (var keyVP in sortedPairs)
			{
				if (_tempAttributes.Contains(keyVP.Key))
				{
					PatientLowItem patientLowItem = _patientLowItems[index];
					tAttribute data = tAttribute.GetByAttributeType(keyVP.Key);
					// An attribute without a table row is skipped and uses no item slot.
					if (data != null)
					{
						patientLowItem.icon.sprite = AtlasMgr.GetSprite(_uiPatientDetailView.ViewName, data.iconAct);
                        float currentValue = keyVP.Value.max > 0 ? (float)keyVP.Value.value / keyVP.Value.max * 100 : 0;
                        // Worked example: 40 of 80 gives 50, which is at or above 50 and takes the
                        // first color; below 50 takes the second.
                        string result = currentValue >= 50 ? $"<color=#89f442>{currentValue:F0}%</color>" : $"<color=#f87514>{currentValue:F0}%</color>";
						patientLowItem.text.text = string.Format(LanguageUtility.ToWords(data.attribute), result);
						index++;
                    }

					if (index >= 3) break;
                }
            }
		}

		void UpdateDetailTick(TickInfoBase tick)
		{
			// CheckPatientNull can swap the patient or close the system. The old reference is kept
			// so that a swap triggers a full refresh, and a close stops the tick before the view
			// is touched.
			EntityPrison previousPatient = _patient;
			CheckPatientNull();
			if (ControllerManager.SystemIsOpened(SystemEntry.PatientDetailController) == false)
				return;
			if (_patient != previousPatient)
				RefreshUIPatientDetailView();

			float lowestProperty = _patient.GetLowestProperty();
			// Three sprites are chosen by the lowest property: below 0.2, below 0.7, and the rest.
			_uiPatientDetailView.img_state.sprite =lowestProperty < 0.2f ? AtlasMgr.GetSprite(_uiPatientDetailView.ViewName, "icon_hongyuan") :
			lowestProperty < 0.7f ? AtlasMgr.GetSprite(_uiPatientDetailView.ViewName, "icon_huangyuan") :
			AtlasMgr.GetSprite(_uiPatientDetailView.ViewName, "icon_lvyuan");

			if (_tabIndex == 1)
			{
				UpdateSlider();
				UpdateLowItems();
			}

			UpdateStateRd();
		}

		void StartStateTick()
		{
            // Runs UpdateDetailTick through TimerMgr and keeps the handle so that CancelStateTick
            // can stop it on exit.
            _detailTick = TimerMgr.StartTimeTick(0f, UpdateDetailTick, UpdateDetailTick, null, int.MaxValue, 1);
        }
		void CancelStateTick()
		{
			if (_detailTick != null)
			{
				TimerMgr.CancelTicker(_detailTick.TickId);
				_detailTick = null;
			}
		}

		void ChangePage(int index)
		{
            // Only a real tab change recolors the tabs and redraws the page, so the -1 set on open
            // makes the first ChangePage(0) draw the info tab.
            if (index != _tabIndex)
            {
				_tabIndex = index;
                for (int i = 0; i < _patientDtTabs.Count; i++)
                {
					_patientDtTabs[i].DoSelect(_uiPatientDetailView.ViewName, i == _tabIndex);
                }
				RefreshUIPatientDetailView();
			}

			UpdateStateRd();
        }
		void NotifyFollowPatient(Event evt)
		{
			// The handler is registered persistently, so it runs while the panel is closed. It
			// ignores the event while the panel is open.
			if (evt is not FollowPatientEvent followPatientEvent)
				return;
			if(ControllerManager.SystemIsOpened(SystemEntry.PatientDetailController) == false)
			{
                _patient = followPatientEvent.patient;
                _index = followPatientEvent.index;
                _cameraZoomType = followPatientEvent.zoomType;
                _tabIndex = -1;
                _tempAttributes = tAttribute.GetStatusAttributeType();
                ControllerManager.OpenSystem(SystemEntry.PatientDetailController);
			}
		}	
		
		/// <summary>
		/// Releases the camera from the current patient before choosing the next one.
		/// </summary>
		void NextPatient()
		{
			ExitPatient();

			var entities = EntityManager.GetEntitiesByType(Entity.EntityType.Prison);
            if (entities != null && entities.Count > 0)
            {
                // Wraps to the start: with 4 entities, index 3 goes to 0.
                if (_index < entities.Count - 1)
                {
                    _index++;
                }
                else
                {
                    _index = 0;
                }
                _patient = entities[_index] as EntityPrison;
                FollowPatient();
            }
            else
            {
                ControllerManager.ExitSystem(SystemEntry.PatientDetailController);
            }
        }

		void PreviousPatient()
		{
			ExitPatient();

			var entities = EntityManager.GetEntitiesByType(Entity.EntityType.Prison);
			if (entities != null && entities.Count > 0)
            {
                // Decrements only for indices 1 through Count. Index 0, or any out-of-range index,
                // wraps to the last entity: with 4 entities, 0 goes to 3.
                if (_index > 0 && _index <= entities.Count)
                {
                    _index--;
                }
                else
                {
                    _index = entities.Count - 1;
                }
				_patient = entities[_index] as EntityPrison;
				FollowPatient();
			}
			else
			{
				ControllerManager.ExitSystem(SystemEntry.PatientDetailController);
			}
		}

		void FollowPatient()
		{
			EventCollection.CameraFollowTargetEvent.target = _patient.GameObject.transform;
			// MinZoom adds a (5, -5) offset to the follow target; NormalZoom uses none.
			EventCollection.CameraFollowTargetEvent.offset = _cameraZoomType == CameraZoomType.MinZoom ? new Vector2(5f, -5f) : Vector2.zero;
			EventCollection.CameraFollowTargetEvent.zoomType = _cameraZoomType;
			EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);

            LoadSelectEffect();
		}

		void ExitPatient()
		{
            // The shared event object is reused, so target and unResumeZoom are set on it before
            // it is sent again.
            EventCollection.CameraFollowTargetEvent.target = null;
			EventCollection.CameraFollowTargetEvent.zoomType = _cameraZoomType;
			EventCollection.CameraFollowTargetEvent.unResumeZoom = true;
            EventEmitter.Emit(EventCollection.CameraFollowTargetEvent);
        }	
		
		void CheckPatientNull()
		{
			// Both a missing patient and a patient whose GameObject is gone move to the next
			// entity, which may close the panel if none remain.
			if (_patient == null)
			{
				NextPatient();
			}
			else if(_patient.GameObject == null)
			{
				NextPatient();
			}
		}

		void LoadSelectEffect()
		{
			// The effect is created once, and the async callback attaches it to whichever patient
			// is current when it arrives. Later calls only reparent it or park it inactive at the
			// origin.
			if (_selectEffect == null)
			{
				if (_patient == null)
					return;
                EffectManager.CreateEffect("Effect/Prefabs/eff_role007_arrow02.prefab", LayerDefine.Effect, LoaderMgr.Priority.HIGHT_PRIORITY, false, false, false, false, (effectObj => 
				{
					if (effectObj != null)
					{
						_selectEffect = effectObj;
						_selectEffect.transform.Attach(_patient.GameObject.transform);
                    }
				}));
			}
			else
			{
				if (_patient == null)
				{
					_selectEffect.transform.SetParent(null);
					_selectEffect.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
					_selectEffect.gameObject.SetActivate(false);
				}
				else
				{
					_selectEffect.transform.SetParent(_patient.GameObject.transform, false);
                    _selectEffect.gameObject.SetActivate(true);
				}
			}
		}

		void ClearSelectEffect()
		{
			if (_selectEffect != null)
			{
				_selectEffect.Free();
				_selectEffect = null;
			}
		}

		/// <summary>
		/// Tears down in order: effect, tick, camera target, then sliders. The view is only hidden,
		/// so it can be reused.
		/// </summary>
		public override void OnExited()
		{
			base.OnExited();

			ClearSelectEffect();
			CancelStateTick();
			ExitPatient();
			ClearSlider();
			_tempAttributes = null;
			if (_uiPatientDetailView != null && _uiPatientDetailView.IsShowed)
				UIManager.HideView(_uiPatientDetailView.Uuid);
		}
	}
}
