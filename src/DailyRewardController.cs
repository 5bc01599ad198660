/// <summary>
/// 
/// <날짜별 보상받기>
/// 
/// 매일 4시를 기준으로, 보유한 스킬마다 보상 리스트의 확률에 따라 보상을 받는다.
/// 
/// ▶ 다른 시스템들은 각각의 이벤트가 일어났을 때 이벤트를 전달받는 방식인데 반해, 이 보상 받기는 이미 받기로 설정된 기회가 있는지 확인하는 방식으로 존재를 확인한다.
/// ▶ 이벤트가 방식일 경우, 이벤트의 전달정도가 중요하기 때문에, 다양한 경우의 수에 대해 처리해주어야 하면서도, 이벤트 발생시 프로그램 내부에서 처리하기 까다로웠으나,
/// ▶ 이 방식은 언제든 확인 가능하고, 라이프사이클이 독립적이다. 또한 시간을 기준으로 하기 때문에, 서버에서 현재 시간을 받아 추가로 서버측의 확인에 대해 진행
/// ▶ 실제 작동에 가까워지이나, 로컬시간변조의 여부가 발생한다는 문제점.
/// 
/// 이벤트 호출
/// 어플리케이션의 활성화 / 아이템 구매 / 뽑기 시작
/// 
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each owned skill code gets its own random roll once per daily period, and a roll can grant
/// currency, draw coupons, hearts or an effect flag in Data.se. Purchases and single draws then
/// spend the stored counters one at a time. Rewards and spending both reload account data first and
/// save it afterwards.
/// </summary>
public class DailyRewardController : MonoBehaviour
{
    /// <summary>
    /// The infoFile path in _config is read by Load and written by Save. Load runs in Awake, so
    /// _config must be assigned before the object wakes.
    /// </summary>
    public DailyRewardControllerConfig _config;

    // 보상 리스트
    Dictionary<string, DailyRewardInfo> _rewardInfo = new Dictionary<string, DailyRewardInfo>();


    /// <summary>
    /// 앱의 표시여부
    /// </summary>
    void OnApplicationPause(bool b)
    {
        // Unity passes false when the app comes back to the foreground. Only then is the daily
        // check rerun, so a resume after the reset time grants rewards without a restart.
        if (b == false)
        {
            StartCoroutine(checkDailyReward());
        }
    }
    /// <summary>
    /// This runs for every purchase and passes the item id unchanged. tryConsumeDailyReward ignores
    /// every id except "cbst", "exp2", "rb" and "wing".
    /// </summary>
    void ev_onItemPurchased(string itemId)
    {
        StartCoroutine(tryConsumeDailyReward(itemId));
    }
    void ev_onStartedDrawing(int draws)
    {
        // Only a draw count of exactly 1 spends one "rb" count. A start with any other number of
        // draws leaves fr_rb as it is.
        if(draws == 1)
        {
            StartCoroutine(tryConsumeDailyReward("rb"));
        }
    }
    #region MONOBEHAVIOUR

    /// <summary>
    /// Load runs here, so _rewardInfo is filled before the delayed check from Start reaches
    /// getDailyReward.
    /// </summary>
    void Awake()
    {
        GameController.OnItemPurchased += ev_onItemPurchased;
        DrawBoosterController.OnStartedDrawing += ev_onStartedDrawing;

        Load();
    }
    /// <summary>
    /// The events are reached through their type names, so they are static. Unsubscribing here
    /// stops a destroyed controller from still being invoked and starting coroutines.
    /// </summary>
    void OnDestroy()
    {
        GameController.OnItemPurchased -= ev_onItemPurchased;
        DrawBoosterController.OnStartedDrawing -= ev_onStartedDrawing;
    }
    /// <summary>
    /// The stored Data.se flags are applied to the activated items straight away. The daily check
    /// that may reset them is then queued.
    /// </summary>
    void Start()
    {
        setDailyEffects();

        StartCoroutine(pendCheckDailyReward());
    }
    #endregion
    
    
    IEnumerator pendCheckDailyReward()
    {
        // The first daily check begins 0.5 seconds after Start rather than in the same frame.
        yield return new WaitForSeconds(0.5f);
        
        StartCoroutine(checkDailyReward());
    }
    /// <summary>
    /// <날짜별 보상 받기>
    /// 기본 체크 시간 : 오전 4시
    /// </summary>
    IEnumerator checkDailyReward()
    {
        // Account data is reloaded first, so nextDayTime and the reward counters match the latest
        // save before they are compared and changed.
        yield return StartCoroutine(AccountController.GetInstance().loadData());
        
        // nextDayTime is a Unix timestamp of the next reset. When it is 0, none has been stored,
        // so the server time stands in for it. The difference below is then 0 and the reward is
        // granted at once.
        var nextDailyTime = AccountController.GetInstance().Data.nextDayTime;
        DateTime _now;
        if (nextDailyTime != 0)
        {
            try
            {
                _now = TimeController.UnixTimeStampToDateTime(nextDailyTime);
            }
            catch (Exception)
            {
                // If converting the stored timestamp throws, the server time is used instead. This
                // also makes the difference zero, so the reward is granted.
                _now = TimeController.UnixTimeStampToDateTime(KakaoGameUserInfo.Instance.server_time);
            }
        }
        else
        {
            _now = TimeController.UnixTimeStampToDateTime(KakaoGameUserInfo.Instance.server_time);
        }
        var _serverTime = TimeController.UnixTimeStampToDateTime(KakaoGameUserInfo.Instance.server_time);
        // Rewards are due once the server time has reached the stored reset time. Example: reset
        // 04:00 and server 04:10 gives 600 seconds, which is at least 0, so the rewards run.
        // Server 03:59 gives -60 and nothing happens.
        if ((_serverTime - _now).TotalSeconds >= 0)
        {
            // The next reset is 04:00 on the day after DateTime.Now's local date. Example: 23:30
            // on the 5th gives 04:00 on the 6th, and 01:00 on the 6th gives 04:00 on the 7th.
            var _nextDate = DateTime.Now.AddDays(1);
            DateTime _newNextDate = new DateTime(_nextDate.Year, _nextDate.Month, _nextDate.Day, 4, 0, 0);

            // The new reset time is set before rolling. It is saved together with the rewards, so
            // a later check in the same period compares against the new time and grants nothing.
            AccountController.GetInstance().Data.nextDayTime = TimeController.ConvertToTimestamp(_newNextDate);

            // The order matters. Every flag is cleared first, then getDailyReward may set some
            // again, and then setDailyEffects rebuilds the activated "se_" items. Without the
            // reset, flags from the previous period would carry over.
            resetDailyEffects();
            // Hearts are not written into Data. Their total is returned here and handed to
            // saveData instead.
            var _heartCount = getDailyReward();
            setDailyEffects();

            // Rewards only persist once this save finishes. tryConsumeDailyReward calls the same
            // save with 0 hearts.
            yield return StartCoroutine(AccountController.GetInstance().saveData(_heartCount));
        }
    }

    /// <summary>
    /// Every Data.se flag is set to false. A daily effect therefore lasts only until the next
    /// successful check, unless it is rolled again.
    /// </summary>
    private void resetDailyEffects()
    {
        for (int i = 0; i < AccountController.GetInstance().Data.se.Length; i++)
        {
            AccountController.GetInstance().Data.se[i] = false;
        }
    }

    private void setDailyEffects()
    {
        // Every activated id starting with "se_" is removed first. This keeps repeated calls from
        // adding duplicates and lets cleared flags drop out.
        GameController.GetInstance().getActivatedItems().RemoveAll((_id) => { return _id.StartsWith("se_"); });
        // Each true flag adds one id, with its index cast to DailyEffectType. Data.se indexes must
        // therefore line up with that enum's values.
        for (int i = 0; i < AccountController.GetInstance().Data.se.Length; i++)
        {
            if (AccountController.GetInstance().Data.se[i])
            {
                GameController.GetInstance().getActivatedItems().Add(Values.SkillEffID((DailyEffectType)i));
            }
        }
    }

    /// <summary>
    /// Each owned skill rolls independently, so several rewards can be paid in one check. A flag
    /// set by two skills simply stays true. Only the heart total is returned.
    /// </summary>
    int getDailyReward()
    {
        var _addHeartCount = 0;

        var ownedSkills = AccountController.GetInstance().getAllOwnedSkills();
        foreach (var _SkillCode in ownedSkills)
        {
            // Every owned skill code must be a key loaded from the info file. The indexer throws
            // on a missing key, which ends the coroutine before the save.
            var _info = _rewardInfo[_SkillCode];
            // Unity's float Random.Range returns a value from 0 to 1 inclusive. Testing roll <
            // chance pays with about that probability. Example: chance 0.28 pays for rolls 0 to
            // 0.2799, roughly 28%. A chance of 0 never pays.
            var _roll = UnityEngine.Random.Range(0F, 1F);
            
            if (_roll < _info.chance)
            {
                _addHeartCount += reward(_info.type, _info.quantity);
            }
        }

        return _addHeartCount;
    }
    
    /// <summary>
    /// Each branch applies one reward to Data and shows one popup. Heart is the only type whose
    /// quantity is returned. A type that matches no branch changes nothing and returns 0.
    /// </summary>
    int reward(DailyRewardType type, int quantity)
    {
        int _addHeart = 0;

        if (type == DailyRewardType.DrawCoupon)
        {
            // fr_rb is added to as a byte, so coupons are granted only while the sum stays below
            // 255. Example: 250 + 3 = 253 is granted. 253 + 3 = 256 skips both the coupons and the
            // popup, with no partial grant.
            if(AccountController.GetInstance().Data.fr_rb + quantity < 255)
            {
                AccountController.GetInstance().Data.fr_rb += (byte)quantity;

                // The localized coupon text with the quantity is placed inside the localized
                // "rewarded" text. The same two-level pattern is used for gems, gift points, gold
                // and hearts.
                MenuController.GetInstance().ShowDailyRewardPopup(string.Format(Localization.instance.Get("You have been rewarded {0}"), 
                    string.Format(Localization.instance.Get("Consumable Draw Coupons x {0}"), quantity.ToString())));
            }
        }
        else if (type == DailyRewardType.Exp50)
        {
            // Exp50, Gold50 and Wing only set a Data.se flag and ignore quantity. setDailyEffects
            // turns the flag into an activated item after getDailyReward returns.
            AccountController.GetInstance().Data.se[(int)DailyEffectType.Exp50] = true;
            
            MenuController.GetInstance().ShowDailyRewardPopup(string.Format(Localization.instance.Get("You have been rewarded {0}"), Localization.instance.Get("fr_exp50")));
        }
        else if (type == DailyRewardType.Gem)
        {
            // Gems, gift points and gold are added without any cap, unlike the byte coupon
            // counter.
            AccountController.GetInstance().Data.gems += quantity;
            
            MenuController.GetInstance().ShowDailyRewardPopup(string.Format(Localization.instance.Get("You have been rewarded {0}"), string.Format(Localization.instance.Get("{0} Gems"), quantity.ToString())));
        }
        else if (type == DailyRewardType.GiftPoint)
        {
            AccountController.GetInstance().Data.gf_pt += quantity;
            
            MenuController.GetInstance().ShowDailyRewardPopup(string.Format(Localization.instance.Get("You have been rewarded {0}"), string.Format(Localization.instance.Get("{0} Gift Points"), quantity.ToString())));
        }
        else if (type == DailyRewardType.Gold)
        {
            AccountController.GetInstance().Data.gold += quantity;

            MenuController.GetInstance().ShowDailyRewardPopup(string.Format(Localization.instance.Get("You have been rewarded {0}"), string.Format(Localization.instance.Get("{0} Gold"), quantity.ToString())));
        }
        else if (type == DailyRewardType.Gold50)
        {
            AccountController.GetInstance().Data.se[(int)DailyEffectType.Gold50] = true;
            
            MenuController.GetInstance().ShowDailyRewardPopup(string.Format(Localization.instance.Get("You have been rewarded {0}"), Localization.instance.Get("fr_gold50")));
        }
        else if (type == DailyRewardType.Heart)
        {
            // Hearts are only counted here. checkDailyReward passes the sum to saveData.
            _addHeart += quantity;

            MenuController.GetInstance().ShowDailyRewardPopup(string.Format(Localization.instance.Get("You have been rewarded {0}"), string.Format(Localization.instance.Get("{0} Hearts"), quantity.ToString())));
        }
        else if (type == DailyRewardType.Wing)
        {
            AccountController.GetInstance().Data.se[(int)DailyEffectType.Wing] = true;
            
            MenuController.GetInstance().ShowDailyRewardPopup(string.Format(Localization.instance.Get("You have been rewarded {0}"), Localization.instance.Get("fr_wing")));
        }

        return _addHeart;
    }

    /// <summary>
    /// 선택한 아이템을 소모한다.
    /// </summary>
    IEnumerator tryConsumeDailyReward(string item)
    {
        // Data is reloaded so the counter checks below see the saved values, not stale ones.
        yield return StartCoroutine(AccountController.GetInstance().loadData());

        // Each known id maps to one counter, which drops by one only when it is above 0. A zero
        // counter or an unknown id ends the coroutine without saving.
        if (item == "cbst")
        {
            if (AccountController.GetInstance().Data.fr_bt > 0)
            {
                AccountController.GetInstance().Data.fr_bt--;
            }
            else
            {
                yield break;
            }
        }
        else if (item == "exp2")
        {
            if (AccountController.GetInstance().Data.fr_e2 > 0)
            {
                AccountController.GetInstance().Data.fr_e2--;
            }
            else
            {
                yield break;
            }
        }
        else if (item == "rb")
        {
            if (AccountController.GetInstance().Data.fr_rb > 0)
            {
                AccountController.GetInstance().Data.fr_rb--;
            }
            else
            {
                yield break;
            }
        }
        else if (item == "wing")
        {
            // For "wing", nothing is spent while the activated list already holds "se_207". Only
            // when that id is absent and fr_wg is above 0 is fr_wg decremented.
            if (GameController.GetInstance().getActivatedItems().Contains("se_207") == false)
            {
                if (AccountController.GetInstance().Data.fr_wg > 0)
                {
                    AccountController.GetInstance().Data.fr_wg--;
                }
                else
                {
                    yield break;
                }
            }
            else
            {
                yield break;
            }
        }
        else
        {
            yield break;
        }

        // This line is reached only after exactly one counter was decremented. Passing 0 adds no
        // hearts.
        yield return StartCoroutine(AccountController.GetInstance().saveData(0));
    }

    /// <summary>
    /// 저장
    /// </summary>
    [ContextMenu("Save")]
    void Save()
    {
        // This is an editor context-menu action that builds the whole reward table in code. Each
        // skill group has ten levels, _01 to _10. Chance rises by 0.02 per level from the group's
        // base, 0.10 to 0.28 or 0.30 to 0.48, while type and quantity stay fixed. IDs must stay
        // unique, or Load fails.
        List<DailyRewardInfo> _list = new List<DailyRewardInfo>();

        // 젬
        _list.Add(new DailyRewardInfo("s_101_01", 0.1F, DailyRewardType.Gem, 1));
        _list.Add(new DailyRewardInfo("s_101_02", 0.12F, DailyRewardType.Gem, 1));
        _list.Add(new DailyRewardInfo("s_101_03", 0.14F, DailyRewardType.Gem, 1));
        _list.Add(new DailyRewardInfo("s_101_04", 0.16F, DailyRewardType.Gem, 1));
        _list.Add(new DailyRewardInfo("s_101_05", 0.18F, DailyRewardType.Gem, 1));
        _list.Add(new DailyRewardInfo("s_101_06", 0.20F, DailyRewardType.Gem, 1));
        _list.Add(new DailyRewardInfo("s_101_07", 0.22F, DailyRewardType.Gem, 1));
        _list.Add(new DailyRewardInfo("s_101_08", 0.24F, DailyRewardType.Gem, 1));
        _list.Add(new DailyRewardInfo("s_101_09", 0.26F, DailyRewardType.Gem, 1));
        _list.Add(new DailyRewardInfo("s_101_10", 0.28F, DailyRewardType.Gem, 1));

        // 골드
        _list.Add(new DailyRewardInfo("s_102_01", 0.1F, DailyRewardType.Gold, 500));
        _list.Add(new DailyRewardInfo("s_102_02", 0.12F, DailyRewardType.Gold, 500));
        _list.Add(new DailyRewardInfo("s_102_03", 0.14F, DailyRewardType.Gold, 500));
        _list.Add(new DailyRewardInfo("s_102_04", 0.16F, DailyRewardType.Gold, 500));
        _list.Add(new DailyRewardInfo("s_102_05", 0.18F, DailyRewardType.Gold, 500));
        _list.Add(new DailyRewardInfo("s_102_06", 0.20F, DailyRewardType.Gold, 500));
        _list.Add(new DailyRewardInfo("s_102_07", 0.22F, DailyRewardType.Gold, 500));
        _list.Add(new DailyRewardInfo("s_102_08", 0.24F, DailyRewardType.Gold, 500));
        _list.Add(new DailyRewardInfo("s_102_09", 0.26F, DailyRewardType.Gold, 500));
        _list.Add(new DailyRewardInfo("s_102_10", 0.28F, DailyRewardType.Gold, 500));

        // 하트
        _list.Add(new DailyRewardInfo("s_103_01", 0.1F, DailyRewardType.Heart, 10));
        _list.Add(new DailyRewardInfo("s_103_02", 0.12F, DailyRewardType.Heart, 10));
        _list.Add(new DailyRewardInfo("s_103_03", 0.14F, DailyRewardType.Heart, 10));
        _list.Add(new DailyRewardInfo("s_103_04", 0.16F, DailyRewardType.Heart, 10));
        _list.Add(new DailyRewardInfo("s_103_05", 0.18F, DailyRewardType.Heart, 10));
        _list.Add(new DailyRewardInfo("s_103_06", 0.20F, DailyRewardType.Heart, 10));
        _list.Add(new DailyRewardInfo("s_103_07", 0.22F, DailyRewardType.Heart, 10));
        _list.Add(new DailyRewardInfo("s_103_08", 0.24F, DailyRewardType.Heart, 10));
        _list.Add(new DailyRewardInfo("s_103_09", 0.26F, DailyRewardType.Heart, 10));
        _list.Add(new DailyRewardInfo("s_103_10", 0.28F, DailyRewardType.Heart, 10));
	
    	// 선물 포인트
        _list.Add(new DailyRewardInfo("s_104_01", 0.1F, DailyRewardType.GiftPoint, 130));
        _list.Add(new DailyRewardInfo("s_104_02", 0.12F, DailyRewardType.GiftPoint, 130));
        _list.Add(new DailyRewardInfo("s_104_03", 0.14F, DailyRewardType.GiftPoint, 130));
        _list.Add(new DailyRewardInfo("s_104_04", 0.16F, DailyRewardType.GiftPoint, 130));
        _list.Add(new DailyRewardInfo("s_104_05", 0.18F, DailyRewardType.GiftPoint, 130));
        _list.Add(new DailyRewardInfo("s_104_06", 0.20F, DailyRewardType.GiftPoint, 130));
        _list.Add(new DailyRewardInfo("s_104_07", 0.22F, DailyRewardType.GiftPoint, 130));
        _list.Add(new DailyRewardInfo("s_104_08", 0.24F, DailyRewardType.GiftPoint, 130));
        _list.Add(new DailyRewardInfo("s_104_09", 0.26F, DailyRewardType.GiftPoint, 130));
        _list.Add(new DailyRewardInfo("s_104_10", 0.28F, DailyRewardType.GiftPoint, 130));
        
        // 소모성 드로우쿠폰
        _list.Add(new DailyRewardInfo("s_105_01", 0.1f, DailyRewardType.DrawCoupon, 3));
        _list.Add(new DailyRewardInfo("s_105_02", 0.12f, DailyRewardType.DrawCoupon, 3));
        _list.Add(new DailyRewardInfo("s_105_03", 0.14f, DailyRewardType.DrawCoupon, 3));
        _list.Add(new DailyRewardInfo("s_105_04", 0.16f, DailyRewardType.DrawCoupon, 3));
        _list.Add(new DailyRewardInfo("s_105_05", 0.18f, DailyRewardType.DrawCoupon, 3));
        _list.Add(new DailyRewardInfo("s_105_06", 0.20f, DailyRewardType.DrawCoupon, 3));
        _list.Add(new DailyRewardInfo("s_105_07", 0.22f, DailyRewardType.DrawCoupon, 3));
        _list.Add(new DailyRewardInfo("s_105_08", 0.24f, DailyRewardType.DrawCoupon, 3));
        _list.Add(new DailyRewardInfo("s_105_09", 0.26f, DailyRewardType.DrawCoupon, 3));
        _list.Add(new DailyRewardInfo("s_105_10", 0.28f, DailyRewardType.DrawCoupon, 3));

        // 경험치 증가
        _list.Add(new DailyRewardInfo("s_106_01", 0.1f, DailyRewardType.Exp50, 1));
        _list.Add(new DailyRewardInfo("s_106_02", 0.12f, DailyRewardType.Exp50, 1));
        _list.Add(new DailyRewardInfo("s_106_03", 0.14f, DailyRewardType.Exp50, 1));
        _list.Add(new DailyRewardInfo("s_106_04", 0.16f, DailyRewardType.Exp50, 1));
        _list.Add(new DailyRewardInfo("s_106_05", 0.18f, DailyRewardType.Exp50, 1));
        _list.Add(new DailyRewardInfo("s_106_06", 0.20f, DailyRewardType.Exp50, 1));
        _list.Add(new DailyRewardInfo("s_106_07", 0.22f, DailyRewardType.Exp50, 1));
        _list.Add(new DailyRewardInfo("s_106_08", 0.24f, DailyRewardType.Exp50, 1));
        _list.Add(new DailyRewardInfo("s_106_09", 0.26f, DailyRewardType.Exp50, 1));
        _list.Add(new DailyRewardInfo("s_106_10", 0.28f, DailyRewardType.Exp50, 1));

        // 골드 증가
        _list.Add(new DailyRewardInfo("s_107_01", 0.1f, DailyRewardType.Gold50, 1));
        _list.Add(new DailyRewardInfo("s_107_02", 0.12f, DailyRewardType.Gold50, 1));
        _list.Add(new DailyRewardInfo("s_107_03", 0.14f, DailyRewardType.Gold50, 1));
        _list.Add(new DailyRewardInfo("s_107_04", 0.16f, DailyRewardType.Gold50, 1));
        _list.Add(new DailyRewardInfo("s_107_05", 0.18f, DailyRewardType.Gold50, 1));
        _list.Add(new DailyRewardInfo("s_107_06", 0.20f, DailyRewardType.Gold50, 1));
        _list.Add(new DailyRewardInfo("s_107_07", 0.22f, DailyRewardType.Gold50, 1));
        _list.Add(new DailyRewardInfo("s_107_08", 0.24f, DailyRewardType.Gold50, 1));
        _list.Add(new DailyRewardInfo("s_107_09", 0.26f, DailyRewardType.Gold50, 1));
        _list.Add(new DailyRewardInfo("s_107_10", 0.28f, DailyRewardType.Gold50, 1));

        // 드로우쿠폰
        _list.Add(new DailyRewardInfo("s_201_01", 0.1f, DailyRewardType.DrawCoupon, 1));
        _list.Add(new DailyRewardInfo("s_201_02", 0.12f, DailyRewardType.DrawCoupon, 1));
        _list.Add(new DailyRewardInfo("s_201_03", 0.14f, DailyRewardType.DrawCoupon, 1));
        _list.Add(new DailyRewardInfo("s_201_04", 0.16f, DailyRewardType.DrawCoupon, 1));
        _list.Add(new DailyRewardInfo("s_201_05", 0.18f, DailyRewardType.DrawCoupon, 1));
        _list.Add(new DailyRewardInfo("s_201_06", 0.20f, DailyRewardType.DrawCoupon, 1));
        _list.Add(new DailyRewardInfo("s_201_07", 0.22f, DailyRewardType.DrawCoupon, 1));
        _list.Add(new DailyRewardInfo("s_201_08", 0.24f, DailyRewardType.DrawCoupon, 1));
        _list.Add(new DailyRewardInfo("s_201_09", 0.26f, DailyRewardType.DrawCoupon, 1));
        _list.Add(new DailyRewardInfo("s_201_10", 0.28f, DailyRewardType.DrawCoupon, 1));

        // 골드
        _list.Add(new DailyRewardInfo("s_202_01", 0.1f, DailyRewardType.Gold, 30));
        _list.Add(new DailyRewardInfo("s_202_02", 0.12f, DailyRewardType.Gold, 30));
        _list.Add(new DailyRewardInfo("s_202_03", 0.14f, DailyRewardType.Gold, 30));
        _list.Add(new DailyRewardInfo("s_202_04", 0.16f, DailyRewardType.Gold, 30));
        _list.Add(new DailyRewardInfo("s_202_05", 0.18f, DailyRewardType.Gold, 30));
        _list.Add(new DailyRewardInfo("s_202_06", 0.20f, DailyRewardType.Gold, 30));
        _list.Add(new DailyRewardInfo("s_202_07", 0.22f, DailyRewardType.Gold, 30));
        _list.Add(new DailyRewardInfo("s_202_08", 0.24f, DailyRewardType.Gold, 30));
        _list.Add(new DailyRewardInfo("s_202_09", 0.26f, DailyRewardType.Gold, 30));
        _list.Add(new DailyRewardInfo("s_202_10", 0.28f, DailyRewardType.Gold, 30));

        // 선물 포인트
        _list.Add(new DailyRewardInfo("s_203_01", 0.30F, DailyRewardType.GiftPoint, 70));
        _list.Add(new DailyRewardInfo("s_203_02", 0.32F, DailyRewardType.GiftPoint, 70));
        _list.Add(new DailyRewardInfo("s_203_03", 0.34F, DailyRewardType.GiftPoint, 70));
        _list.Add(new DailyRewardInfo("s_203_04", 0.36F, DailyRewardType.GiftPoint, 70));
        _list.Add(new DailyRewardInfo("s_203_05", 0.38F, DailyRewardType.GiftPoint, 70));
        _list.Add(new DailyRewardInfo("s_203_06", 0.40F, DailyRewardType.GiftPoint, 70));
        _list.Add(new DailyRewardInfo("s_203_07", 0.42F, DailyRewardType.GiftPoint, 70));
        _list.Add(new DailyRewardInfo("s_203_08", 0.44F, DailyRewardType.GiftPoint, 70));
        _list.Add(new DailyRewardInfo("s_203_09", 0.46F, DailyRewardType.GiftPoint, 70));
        _list.Add(new DailyRewardInfo("s_203_10", 0.48F, DailyRewardType.GiftPoint, 70));

        // 하트
        _list.Add(new DailyRewardInfo("s_204_01", 0.3F, DailyRewardType.Heart, 20));
        _list.Add(new DailyRewardInfo("s_204_02", 0.32F, DailyRewardType.Heart, 20));
        _list.Add(new DailyRewardInfo("s_204_03", 0.34F, DailyRewardType.Heart, 20));
        _list.Add(new DailyRewardInfo("s_204_04", 0.36F, DailyRewardType.Heart, 20));
        _list.Add(new DailyRewardInfo("s_204_05", 0.38F, DailyRewardType.Heart, 20));
        _list.Add(new DailyRewardInfo("s_204_06", 0.40F, DailyRewardType.Heart, 20));
        _list.Add(new DailyRewardInfo("s_204_07", 0.42F, DailyRewardType.Heart, 20));
        _list.Add(new DailyRewardInfo("s_204_08", 0.44F, DailyRewardType.Heart, 20));
        _list.Add(new DailyRewardInfo("s_204_09", 0.46F, DailyRewardType.Heart, 20));
        _list.Add(new DailyRewardInfo("s_204_10", 0.48F, DailyRewardType.Heart, 20));
        
        // 드로우쿠폰
        _list.Add(new DailyRewardInfo("s_205_01", 0.3f, DailyRewardType.DrawCoupon, 5));
        _list.Add(new DailyRewardInfo("s_205_02", 0.32f, DailyRewardType.DrawCoupon, 5));
        _list.Add(new DailyRewardInfo("s_205_03", 0.34f, DailyRewardType.DrawCoupon, 5));
        _list.Add(new DailyRewardInfo("s_205_04", 0.36f, DailyRewardType.DrawCoupon, 5));
        _list.Add(new DailyRewardInfo("s_205_05", 0.38f, DailyRewardType.DrawCoupon, 5));
        _list.Add(new DailyRewardInfo("s_205_06", 0.40f, DailyRewardType.DrawCoupon, 5));
        _list.Add(new DailyRewardInfo("s_205_07", 0.42f, DailyRewardType.DrawCoupon, 5));
        _list.Add(new DailyRewardInfo("s_205_08", 0.44f, DailyRewardType.DrawCoupon, 5));
        _list.Add(new DailyRewardInfo("s_205_09", 0.46f, DailyRewardType.DrawCoupon, 5));
        _list.Add(new DailyRewardInfo("s_205_10", 0.48f, DailyRewardType.DrawCoupon, 5));

        // 골드
        _list.Add(new DailyRewardInfo("s_206_01", 0.1f, DailyRewardType.Gold, 5000));
        _list.Add(new DailyRewardInfo("s_206_02", 0.12f, DailyRewardType.Gold, 5000));
        _list.Add(new DailyRewardInfo("s_206_03", 0.14f, DailyRewardType.Gold, 5000));
        _list.Add(new DailyRewardInfo("s_206_04", 0.16f, DailyRewardType.Gold, 5000));
        _list.Add(new DailyRewardInfo("s_206_05", 0.18f, DailyRewardType.Gold, 5000));
        _list.Add(new DailyRewardInfo("s_206_06", 0.20f, DailyRewardType.Gold, 5000));
        _list.Add(new DailyRewardInfo("s_206_07", 0.22f, DailyRewardType.Gold, 5000));
        _list.Add(new DailyRewardInfo("s_206_08", 0.24f, DailyRewardType.Gold, 5000));
        _list.Add(new DailyRewardInfo("s_206_09", 0.26f, DailyRewardType.Gold, 5000));
        _list.Add(new DailyRewardInfo("s_206_10", 0.28f, DailyRewardType.Gold, 5000));

        // 소모성 날개
        _list.Add(new DailyRewardInfo("s_207_01", 0.1F, DailyRewardType.Wing, 1));
        _list.Add(new DailyRewardInfo("s_207_02", 0.12F, DailyRewardType.Wing, 1));
        _list.Add(new DailyRewardInfo("s_207_03", 0.14F, DailyRewardType.Wing, 1));
        _list.Add(new DailyRewardInfo("s_207_04", 0.16F, DailyRewardType.Wing, 1));
        _list.Add(new DailyRewardInfo("s_207_05", 0.18F, DailyRewardType.Wing, 1));
        _list.Add(new DailyRewardInfo("s_207_06", 0.20F, DailyRewardType.Wing, 1));
        _list.Add(new DailyRewardInfo("s_207_07", 0.22F, DailyRewardType.Wing, 1));
        _list.Add(new DailyRewardInfo("s_207_08", 0.24F, DailyRewardType.Wing, 1));
        _list.Add(new DailyRewardInfo("s_207_09", 0.26F, DailyRewardType.Wing, 1));
        _list.Add(new DailyRewardInfo("s_207_10", 0.28F, DailyRewardType.Wing, 1));

        // 젬
        _list.Add(new DailyRewardInfo("s_208_01", 0.1f, DailyRewardType.Gem, 3));
        _list.Add(new DailyRewardInfo("s_208_02", 0.12f, DailyRewardType.Gem, 3));
        _list.Add(new DailyRewardInfo("s_208_03", 0.14f, DailyRewardType.Gem, 3));
        _list.Add(new DailyRewardInfo("s_208_04", 0.16f, DailyRewardType.Gem, 3));
        _list.Add(new DailyRewardInfo("s_208_05", 0.18f, DailyRewardType.Gem, 3));
        _list.Add(new DailyRewardInfo("s_208_06", 0.20f, DailyRewardType.Gem, 3));
        _list.Add(new DailyRewardInfo("s_208_07", 0.22f, DailyRewardType.Gem, 3));
        _list.Add(new DailyRewardInfo("s_208_08", 0.24f, DailyRewardType.Gem, 3));
        _list.Add(new DailyRewardInfo("s_208_09", 0.26f, DailyRewardType.Gem, 3));
        _list.Add(new DailyRewardInfo("s_208_10", 0.28f, DailyRewardType.Gem, 3));
        
        // The list is written to the _config.infoFile path. The game only sees it through Load,
        // which reads a TextAsset from Resources at that same path.
        ESXMLSerializer.Serialize<List<DailyRewardInfo>>(_config.infoFile, _list);
    }

    void Load()
    {
        // The TextAsset text is deserialized into a list, which is then indexed by ID.
        List<DailyRewardInfo> l = ESXMLSerializer.Deserialize2<List<DailyRewardInfo>>((Resources.Load(_config.infoFile, typeof(TextAsset)) as TextAsset).text);
        // Clearing first lets Load run again without earlier entries causing duplicate-key errors.
        _rewardInfo.Clear();
        for (int i = 0; i < l.Count; i++)
        {
            // A duplicate ID in the file makes Dictionary.Add throw ArgumentException. The
            // dictionary is then left holding only the entries before it.
            _rewardInfo.Add(l[i].ID, l[i]);
        }
    }
}

/// <summary>
/// Holds one row of the table. chance is compared with a roll in 0 to 1, so values at or above 1
/// pay almost always. quantity is read per type in reward.
/// </summary>
[Serializable]
public class DailyRewardInfo
{
    /// <summary>
    /// 스킬 ID
    /// </summary>
    public string ID;
    /// <summary>
    /// 보상을 획득할 수 있는 확률
    /// </summary>
    public float chance;
    /// <summary>
    /// 보상 종류
    /// </summary>
    public DailyRewardType type;
    /// <summary>
    /// 보상 양
    /// </summary>
    public int quantity;

    /// <summary>
    /// Save uses this constructor to build each row, with the arguments in ID, chance, type,
    /// quantity order.
    /// </summary>
    public DailyRewardInfo(string _ID, float _chance, DailyRewardType _type, int _quantity)
    {
        this.ID = _ID;
        this.chance = _chance;
        this.type = _type;
        this.quantity = _quantity;
    }

    /// <summary>
    /// Leaves every field at its default: ID null, chance 0 (so it never pays), and quantity 0.
    /// </summary>
    public DailyRewardInfo()
    {
    }
}
