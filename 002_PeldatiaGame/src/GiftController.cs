/*
 * Runs the gift-code screen. On startup it builds the gift view once and wires its buttons and
 * input, or clears and reshows the cached view. Confirming locks input and passes the typed text
 * to a native text check. Rejected text shows a tip and goes through ParseResultData with code -1.
 * Accepted text goes to the native exchange call, whose (code, data) reply reaches the same
 * parser. On a 200 reply the JSON list of id/num entries is decoded, and item entries are granted
 * through GetReward; when any reward is recorded, local player data is force-uploaded.
 */
using System;
using System.Collections.Generic;
using Peldatia.Framework;
using Peldatia.FirmWare;
using Peldatia.Game.Tables;
using UnityEngine;

namespace Peldatia.Game
{
    public class GiftController : Controller
    {
        /// <summary>
        /// One entry of the exchange reply's JSON array; num arrives as a string and is parsed to
        /// an int by the parser.
        /// </summary>
        public class GiftInfo
        {
            public string id;
            public string num;
        }
        
        public class Gifts
        {
            public List<GiftInfo> content;
        }
        
        /// <summary>
        /// Stays null until the first CreateView callback runs; OnStartup uses that to choose
        /// between building the view and reshowing it.
        /// </summary>
        private UIGiftView _uIGiftView = null;

        public override void OnRegisterPersistentEvent()
        {
            base.OnRegisterPersistentEvent();
        }

        public override void OnStartup(int startupParam)
        {
            base.OnStartup(startupParam);
            // Handlers are attached only in the create callback, so this reuse path clears the old
            // text and shows the view without adding any.
            if (_uIGiftView != null)
            {
                _uIGiftView.tmpInput.text = null;
                UIManager.UnlockInput();
                UIManager.ShowView(_uIGiftView.Uuid);
                return;
            }

            // All wiring happens in this callback, after the view has been created.
            UIManager.CreateView(eVIEW_ID.GIFT_VIEW, (view) =>
            {
                this._uIGiftView = (view as UIGiftView);

                _uIGiftView.btn_Confirm.onPointerClick += (x, y) =>
                {
                    NativeMgr.HideKeyBoard();
                    // Input stays locked until ParseResultData unlocks it, which every outcome of
                    // ConfirmCode reaches.
                    UIManager.LockInput(null, true);
                    ConfirmCode();
                };
                _uIGiftView.btn_Quit.onPointerClick += (x, y) =>
                {
                    NativeMgr.HideKeyBoard();
                    ControllerManager.ExitSystem(SystemEntry.Gift);
                };
                _uIGiftView.tmpInput.onSelect.AddListener(x =>
                {
                    // The native keyboard pushes typed text back through TextChange, and its close
                    // callback deactivates the field.
                    NativeMgr.ShowKeyBoard(TextChange, () =>
                    {
                        _uIGiftView.tmpInput.DeactivateInputField(true);
                    });
                });
                UIManager.ShowView(_uIGiftView.Uuid);
                UIManager.UnlockInput();
            });
        }

        private void ConfirmCode()
        {
            // The first callback runs when the text is rejected and the second when it passes; the
            // exchange then reads the field's text at that moment.
            NativeMgr.CheckText(_uIGiftView.tmpInput.text, () =>
            {
                Tips.ShowTips(LanguageUtility.ToWords(1603));
                _uIGiftView.tmpInput.text = null;
                // Passing -1 with an empty result sends the parser down its non-200, empty-result
                // branch, which unlocks the input locked by the confirm button.
                ParseResultData(-1, "");
            }, code =>
            {
                NativeMgr.Current.ExchangeCode(_uIGiftView.tmpInput.text, (a, data) =>
                {
                    ParseResultData(a, data);
                });
            });
           
        }

        private void TextChange(string txt)
        {
            // Sets the text without notifying the field's listeners.
            _uIGiftView.tmpInput.SetTextWithoutNotify(txt);
        }

        /// <summary>
        /// Holds the item id, count and big icon of each currency reward granted while parsing a
        /// 200 reply; it is cleared before that reply's entries are processed.
        /// </summary>
        private List<(uint ,int , string )> _reward = new(8);
        
        private void ParseResultData(int code, string result)
        {
            UIManager.UnlockInput();
            if (code == 200)
            {
                if (string.IsNullOrEmpty(result))
                {
                    Tips.ShowTips(LanguageUtility.ToWords(1603));
                    return;
                }
                List<GiftInfo> gifts =
                    Newtonsoft.Json.JsonConvert.DeserializeObject<List<GiftInfo>>(result);
                
                // An empty list returns here, leaving _reward as it was and uploading nothing.
                if (gifts.Count < 1)
                    return;

                _reward.Clear();
                for (int i = 0, j = gifts.Count; i < j; i++)
                {
                    string id = gifts[i].id;
                    int did = 0;
                    int count = 0;
                    int.TryParse(gifts[i].num, out count);
 
                    // Ids are split on underscores, for example "tItem_1001" gives
                    // ["tItem","1001"] and a did of 1001. Ids without an underscore are skipped,
                    // and a failed int parse leaves did or count at 0.
                    string[] des = id.Split('_', StringSplitOptions.None);
                    if (des == null || des.Length < 2)
                    {
                        continue;
                    }
                    int.TryParse(des[1], out did);

                    // Only ids containing "tItem" reach GetReward; other prefixes are parsed and
                    // then dropped.
                    if (id.Contains("tItem"))
                    {
                        GetReward((uint)did, count);
                    }
                }

                // Player data is uploaded only when at least one currency reward was recorded
                // during this parse.
                if (_reward.Count > 0)
                {
                    GamePlayer.MainPlayer.ForceUploadLocalData();
                }
            }
            else
            {
                if (string.IsNullOrEmpty(result))
                {
                    Tips.ShowTips(LanguageUtility.ToWords(1603));
                    return;
                }

                // On failure, a non-empty result string is shown directly as the tip text.
                Tips.ShowTips(result);
            }
        }

        /// <summary>
        /// Looks the item up in the tItem table. Only Currency-type items are added to the bag,
        /// with change way Ad, popup display and zero start and end positions, and then recorded in
        /// _reward; other item types are ignored.
        /// </summary>
        private void GetReward(uint itemId, int num)
        {
            var tItem = Table<tItem>.FindItemByID(itemId);
            string icon = tItem.big_icon;
            if (tItem.itemType == EnumDefine.ItemType.Currency)
            {
                {
                    ItemChangeWay changeType = ItemChangeWay.Ad;
                    uint getId = itemId;
                    ulong getNum = (uint)num;
                    Vector2 startPos = Vector2.zero;
                    Vector2 endPos = Vector2.zero;
                    var type = EShowType.Popup;

                    BagController.AddItem(changeType, getId, (long)getNum, type, startPos, endPos);
                    AddReward(itemId, num, icon);
                    return;
                }
            }           
        }

        private void AddReward(uint itemId, int num, string icon)
        {
            _reward.Add((itemId, num, icon));
        }

        public override void OnExited()
        {
            base.OnExited();
            // The view is only hidden, not destroyed, so the next OnStartup can reuse it.
            if (_uIGiftView != null && _uIGiftView.IsShowed)
            {
                UIManager.HideView(_uIGiftView.Uuid);
            }
        }
    }
}
