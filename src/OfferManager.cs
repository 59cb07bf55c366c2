/*
 * Runs the game's offers and prize rotation: end-of-session offers, coin-screen purchases, the
 * daily pachinko prize sets, the prize wheel timer and local notifications. Init subscribes to ad
 * and store events and restores refresh times, the current and next prize sets, and deferred
 * purchases from the save, so it has to run before anything else here reads that state. An offer
 * becomes current through SelectOfferEndSession or CoinScreenOfferPurchase. AcceptCurrentOffer
 * then starts its cost, and the matching Complete* callback hands it to ApplyReward, which marks
 * it completed. UpdateOffers rolls prizes over when their time is due and shows queued purchases.
 * Prize sets are a current and next pair of NUM_CHARACTERS names, which SelectDailyWinnables
 * advances and stores as JSON arrays.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// Holds all offer and prize state for the game as one MonoBehaviour; the nested types describe the
/// offers configured in the inspector.
/// </summary>
public class OfferManager : MonoBehaviour
{
    /// <summary>
    /// When the stored highestPurchasedTier equals this value, the HIGHEST_PURCHASE_TIER condition
    /// blocks its offer whatever tier that offer names.
    /// </summary>
    private const int HIGHEST_PURCHASE_TIER = 4;
    /// <summary>
    /// Size of each prize set, and the stride into m_characterInitialPachinkoOrder per refresh:
    /// refresh k reads entries k*5 to k*5+4.
    /// </summary>
    private const int NUM_CHARACTERS = 5;
    //--Serialized data
    [HeavyDutyInspector.ReorderableList(false)]
    [SerializeField]
    private List<Offer> m_endSessionOffers;
    /// <summary>
    /// Coin-screen offers. They are matched by Id for coin-screen purchases, by ProductId for
    /// deferred purchases, and by price tier in GetNonSpecialEquivalent.
    /// </summary>
    [SerializeField]
    private List<CoinScreenOffer> m_purchaseScreenOffers;
    /// <summary>
    /// Ordered character ids that feed the early prize sets before random selection takes over; the
    /// first NUM_CHARACTERS entries seed the very first next set.
    /// </summary>
    [SerializeField]
    private List<string> m_characterInitialPachinkoOrder;
    /// <summary>
    /// Session coins granted by both OnBeatFriend and OnPassedDistance.
    /// </summary>
    [SerializeField]
    private int m_coinsPerFriendPassed = 10;
    //--non serial data

    [NonSerialized]
    private const float m_firstNewPrizesInterval = 0.25f;
    [SerializeField]
    private int m_pachinkoCost = 30;
    /// <summary>
    /// Coins taken by BuyHurryNewPrizes to force an early prize rollover.
    /// </summary>
    public int PachinkoHurryCost
    {
        get { return m_pachinkoHurryCost; }
    }
    /// <summary>
    /// Returns false regardless of m_hasFreePachinko, so PachinkoCost below resolves to
    /// m_pachinkoCost.
    /// </summary>
    public bool HasFreePachinko
    {
        get { return false; }
    }
    [SerializeField]
    private int m_pachinkoHurryCost = 500;
    public int PachinkoCost
    {
        get
        {
            if (HasFreePachinko)
            {
                return 0;
            }
            return m_pachinkoCost;
        }
    }

    /// <summary>
    /// Last refresh time per IntervalType. A missing or unparsable save value leaves
    /// DateTime.MinValue, so that interval's rollover is already in the past.
    /// </summary>
    [NonSerialized]
    private DateTime[] m_lastRefreshTimes = new DateTime[2];
    /// <summary>
    /// Save keys parallel to m_lastRefreshTimes; their order has to follow IntervalType, because
    /// both arrays are indexed by it.
    /// </summary>
    [NonSerialized]
    private GameSave.KeyString[] m_lastRefreshTimeKeys = new GameSave.KeyString[] { GameSave.KeyString.LAST_PRIZE_UPDATE_TIME, GameSave.KeyString.LAST_WHEEL_UPDATE_TIME };
    /// <summary>
    /// Base interval in days per IntervalType: 1 for NEW_PRIZES and 0.25 for PRIZE_WHEEL.
    /// </summary>
    [NonSerialized]
    private float[] m_intervalsDays = new float[] { 1f, 0.25f };
    /// <summary>
    /// Per-session prize wheel intervals in days, indexed by luckySessions minus one. Once that
    /// index passes the end, the base 0.25 from m_intervalsDays applies.
    /// </summary>
    [NonSerialized]
    private float[] m_intervalRampLuckySlingDays = new float[] { 0.0034722222f, 0.0104166667f, 0.0416666668f };

    [SerializeField]
    [DarkTonic.MasterAudio.SoundGroup]
    private string m_soundPrize = "uiPachinkoPrize";

    /// <summary>
    /// Set on every prize refresh and cleared by OnPachinkoStart, which first copies it into
    /// m_lastPachinkoWasFree for LastPachinkoSpend.
    /// </summary>
    [NonSerialized]
    private bool m_hasFreePachinko = true;

    /// <summary>
    /// Weighted picker over m_endSessionOffers. Init adds the offers in list order, so
    /// SetMaskedByIndex(i, ...) in SelectOfferEndSession refers to m_endSessionOffers[i].
    /// </summary>
    [NonSerialized]
    private RegrowthSelector<Offer> m_offerSelector = new RegrowthSelector<Offer>();
    /// <summary>
    /// Current prize set. A slot is null once its character is won, or when a saved name is no
    /// longer in the locked list.
    /// </summary>
    [NonSerialized]
    private string[] m_dailyWinnableCharacters = new string[NUM_CHARACTERS];
    /// <summary>
    /// Upcoming prize set. SelectDailyWinnables moves it into the current slot by reference, and
    /// the notification text lists its names.
    /// </summary>
    [NonSerialized]
    private string[] m_dailyWinnableCharactersNext = new string[NUM_CHARACTERS];

    /// <summary>
    /// Last character unlocked by WinPrize, kept until ClearRecentPrize.
    /// </summary>
    string m_recentPrizeUnlock;
    public string RecentPrizeUnlock
    {
        get { return m_recentPrizeUnlock; }
    }

    /// <summary>
    /// Offer the player is being shown or is paying for. Every Complete* callback checks its cost
    /// type against this offer before any reward is given.
    /// </summary>
    [NonSerialized]
    private OfferBase m_currentOffer;
    /// <summary>
    /// End-session offer set aside while a coin-screen purchase takes over m_currentOffer;
    /// CompletePurchase puts it back.
    /// </summary>
    [NonSerialized]
    private OfferBase m_priorOffer;

    /// <summary>
    /// Raised by ApplyReward with true and the rewarded offer, after the completed flag is set.
    /// </summary>
    public Action<bool, OfferBase> OnOfferCompleted;
    /// <summary>
    /// Raised by UpdateOffers after a rollover; the rollover done inside Init does not raise it.
    /// </summary>
    public Action OnNewPrizes;
    /// <summary>
    /// Only ApplyReward sets this; it goes back to false whenever a new offer becomes current.
    /// </summary>
    private bool m_currentOfferCompleted;

    /// <summary>
    /// Set by the hurry methods and consumed by UpdateOffers. While it is set, SelectDailyWinnables
    /// stamps the refresh time with the current time instead of snapping it.
    /// </summary>
    private bool m_forceNewPrizes;

    /// <summary>
    /// First-in, first-out queue of product ids bought while they did not match the current
    /// purchase offer. Its head stays queued until the player confirms its dialog, and
    /// SaveDeferredPurchases writes it out on pause and unfocus.
    /// </summary>
    private List<string> m_deferredPurchaseQueue = new List<string>();
    /// <summary>
    /// Reused by GetNotificationTextPrizes, which clears it on each call.
    /// </summary>
    private System.Text.StringBuilder m_notificationTextBuilder = new StringBuilder(128);

    public bool IsCurrentOfferCompleted
    {
        get { return m_currentOfferCompleted; }
    }

    /// <summary>
    /// Values index m_lastRefreshTimes, m_lastRefreshTimeKeys and m_intervalsDays; TOTAL is the
    /// count and is rejected by GetRolloverTime.
    /// </summary>
    public enum IntervalType
    {
        NEW_PRIZES = 0,
        PRIZE_WHEEL,
        TOTAL
    }

    public void Init()
    {
        m_currentOffer = null;
        Game.AdManager.OnRewardedVideoComplete += OnAdComplete;

        Game.StoreManager.OnReconcileStoreItem += OnReconcileStoreItem;
        Game.StoreManager.OnProductPurchased += OnProductPurchased;



        // Each refresh time is restored from its save key; TryParse leaves MinValue when parsing
        // fails.
        for (int i = 0; i < m_lastRefreshTimes.Length; i++)
        {
            string timestring = Game.Save.GetStringValue(m_lastRefreshTimeKeys[i]);
            if (timestring.NotNullOrEmpty())
            {
                DateTime.TryParse(timestring, out m_lastRefreshTimes[i]);
            }
        }


        // The selector's indices follow list order, which SelectOfferEndSession depends on when
        // masking by index.
        for (int i = 0; i < m_endSessionOffers.Count; i++)
        {
            m_offerSelector.AddSelection(m_endSessionOffers[i], m_endSessionOffers[i].Chance);
        }



        // With no saved next set, the next set is seeded from the configured order and a rollover
        // is forced, so those names become the current set at once.
        bool initNextPrizes = false;
        if (!LoadWinnables(GameSave.KeyString.DAILY_WINNABLE_NEXT, m_dailyWinnableCharactersNext))
        {
            for (int i = 0; i < NUM_CHARACTERS; i++)
            {
                if (i < m_characterInitialPachinkoOrder.Count)
                {
                    m_dailyWinnableCharactersNext[i] = m_characterInitialPachinkoOrder[i];
                }
            }
            initNextPrizes = true;
        }

        // A due or forced rollover promotes the next set, saves and bumps prizeRefreshCount.
        // Otherwise the saved current set and free-play flag are restored.
        if (IsNewPrizesTime() || initNextPrizes)//a day has passed since last winnables generated
        {
            SelectDailyWinnables();
            Game.Instance.News.RequestUpdate();
        }
        else//load last daily prizes
        {
            m_hasFreePachinko = Game.Save.GetIntValue(GameSave.KeyInt.HAS_FREE_PACHINKO) > 0;
            LoadWinnables(GameSave.KeyString.DAILY_WINNABLE, m_dailyWinnableCharacters);
            // News is requested only when nothing is cached yet; the rollover branch above always
            // requests it.
            if (Game.Instance.News.GetNews().IsNullOrEmpty())
            {
                Game.Instance.News.RequestUpdate();
            }
        }

        // The deferred queue is rebuilt from a saved JSON array of product id strings; an empty
        // save value leaves it empty.
        m_deferredPurchaseQueue.Clear();
        string str = Game.Save.GetStringValue(GameSave.KeyString.DEFERRED_PURCHASES);
        if (str.NotNullOrEmpty())
        {
            JSONObject json = JSONObject.Create(str);
            if (json.NotNull<JSONObject>() && json.list.NotNull<List<JSONObject>>())
            {
                for (int i = 0; i < json.list.Count; i++)
                {
                    m_deferredPurchaseQueue.Add(json.list[i].str);
                }
            }
        }

    }

    void OnReconcileStoreItem(string productId)
    {
    }

    /// <summary>
    /// On success, a product that matches the current purchase offer is rewarded at once. Any other
    /// product id is queued for a later dialog. A failed result changes nothing, and data is saved
    /// after either successful branch.
    /// </summary>
    void OnProductPurchased(bool result, string productId)
    {
        if (result)
        {
            if (m_currentOffer.NotNull() && m_currentOffer.Cost == OfferCostType.PURCHASE && m_currentOffer.ProductId == productId)
            {
                // highestPurchasedTier only rises: with 2 stored, a tier 3 purchase stores 3, and
                // a tier 1 purchase leaves 2.
                float highestTierPurchased = Game.Stats.GetStatPersistent("highestPurchasedTier");
                if (m_currentOffer.m_purchasePriceTier > highestTierPurchased)
                {
                    Game.Stats.SetStat("highestPurchasedTier", m_currentOffer.m_purchasePriceTier);
                }
                // Keeps a running count of purchases per product id, using the id as the stat
                // name.
                Game.Stats.AdjustStat(productId, 1f);
                CompletePurchase(productId);
            }
            else
            {
                m_deferredPurchaseQueue.Add(productId);
            }
            
            Game.Instance.SaveData(true);
        }
    }


    /// <summary>
    /// Returns false once IsFinalPrizes holds, so no further rollover happens; otherwise returns
    /// true when the rollover time has passed.
    /// </summary>
    private bool IsNewPrizesTime()
    {
        if (this.IsFinalPrizes())
        {
            return false;
        }

        if (GetTimeTillRolloverNewPrizes().TotalSeconds < 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Due only after the first prize wheel event is registered; a rollover exactly equal to now
    /// counts as due here, unlike IsNewPrizesTime.
    /// </summary>
    public bool IsPrizeWheelTime()
    {
        if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.FIRST_PRIZE_WHEEL))
        {
            if (GetTimeTillRolloverPrizeWheel().TotalSeconds <= 0)
            {
                return true;
            }
        }
        return false;
    }

    public TimeSpan GetTimeTillRolloverNewPrizes()
    {
        return this.GetRolloverTime(OfferManager.IntervalType.NEW_PRIZES) - System.DateTime.Now;
    }

    public TimeSpan GetTimeTillRolloverPrizeWheel()
    {
        return GetRolloverTime(OfferManager.IntervalType.PRIZE_WHEEL) - System.DateTime.Now;
    }


    /// <summary>
    /// Adds an interval in days to the last refresh time. Example: a prize refresh at 08:00 with
    /// prizeRefreshCount 3 uses 1 day, so the rollover is 08:00 the next day; with
    /// prizeRefreshCount 1 it uses 0.25 days, giving 14:00 the same day.
    /// </summary>
    private DateTime GetRolloverTime(IntervalType interval)
    {
        if (interval < IntervalType.TOTAL)
        {
            float days = m_intervalsDays[(int)interval];
            if (interval == IntervalType.PRIZE_WHEEL)
            {
                // The index is floored at 0, so luckySessions of 0 or 1 both read the first ramp
                // entry. luckySessions 4 gives index 3, which is past the three entries, so the
                // base interval stays.
                int sessions = (int)Game.Stats.GetStatPersistent("luckySessions") - 1;
                sessions = sessions.ClampToFloor(0);

                if (sessions < m_intervalRampLuckySlingDays.Length)
                {
                    days = m_intervalRampLuckySlingDays[sessions];
                }
            }
            else if(interval == IntervalType.NEW_PRIZES)
            {
                int sessions = (int)Game.Stats.GetStatPersistent("prizeRefreshCount");
                if (sessions <= 1)
                {
                    days = m_firstNewPrizesInterval;
                }
            }             

            // With the debug rollover test on, every interval shrinks by a factor of 720, so a
            // 1-day interval becomes 1/720 of a day.
            if (Game.Debug.NotNull() && Game.Debug.m_debugTestDailyRollover)
            {
                days /= 720f;
            }

            return m_lastRefreshTimes[(int)interval].AddDays(days);
        }
        else
        {
            // An unsupported interval returns default(DateTime), which is MinValue, so a caller
            // subtracting now gets a large negative span.
            Debug.Log("GetRolloverTime request " + interval + "not supported");
            return default(DateTime);
        }
    }


    /// <summary>
    /// Handles a due or forced prize rollover first, then shows at most one deferred purchase per
    /// call.
    /// </summary>
    public void UpdateOffers()
    {
        if (IsNewPrizesTime() || m_forceNewPrizes)
        {
            SelectDailyWinnables();
            if (OnNewPrizes != null)
            {
                OnNewPrizes();
            }
            m_forceNewPrizes = false;
        }

        // The open-dialog check keeps one deferred purchase dialog up at a time, since the head
        // stays queued until its OK button is pressed.
        if (m_deferredPurchaseQueue.Count > 0 && Game.Session.CanReceiveDeferredPurchase() && !Game.UI.Dialog.IsShowingDialog())
        {
            PopDeferredPurchase();
        }
    }

    /// <summary>
    /// Shows the confirmation dialog for the head of the queue. If the store has no title for that
    /// product, the head is dropped without any reward.
    /// </summary>
    private void PopDeferredPurchase()
    {
        if (m_deferredPurchaseQueue.Count > 0)
        {
            string pid = m_deferredPurchaseQueue[0];
            string displayName = Game.StoreManager.GetProductTitleById(pid);
            if (displayName.NotNullOrEmpty())
            {
                StringBuilder msg = new StringBuilder(128);
                string localised = StringTable.Localise("UI/DEFERRED_COMPLETE_MSG");
                // AppendFormat puts the product title into the localised message's format
                // placeholder.
                msg.AppendFormat(localised, displayName);
                Game.UI.Dialog.ShowDialogOk("UI/DEFERRED_COMPLETE_TITLE", msg.ToString(), OnClickDeferredPurchaseOK, UIDialog.LocaliseFlags.TITLE | UIDialog.LocaliseFlags.BUTTONS);
            }
            else
            {
                Debug.Log("PopDeferredPurchase product title not found " + pid);
                m_deferredPurchaseQueue.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Rewards the queued head and dequeues it. If no configured offer has that product id, it
    /// stays at the head, and the next UpdateOffers shows its dialog again.
    /// </summary>
    private void OnClickDeferredPurchaseOK(UIDialog.ButtonPressed button)
    {
        OfferBase offer = FindOfferByProductId(m_deferredPurchaseQueue[0]);
        if (offer.NotNull())
        {
            ApplyReward(offer);//a deffered purchase could be a real purchase or the special offer, its all the same kind of special system offer
            m_deferredPurchaseQueue.RemoveAt(0);
        }
        else
        {
            Debug.Log("OnClickDeferredPurchaseOK Couldnt find offer for purchase " + m_deferredPurchaseQueue[0]);
        }
    }

    /// <summary>
    /// If a product purchase occurs that would have been a special offer that player is no longer eligible for we need to award them the normal coin product
    /// However they have paid for the special offer so we need to still reward it even though they clicked out of that specific product (like if they had started upgrading a character before then)
    /// First, do we find that product in special offer list?
    /// if not, try to find it in the normal coins screen list
    /// So not only handle the normal purchases, but also special ones they paid for.
    /// </summary>
    /// <param name="product"></param>
    /// <returns></returns>
    private OfferBase FindOfferByProductId(string product)
    {
        // Null entries are skipped in both lists; null is returned when neither list has the
        // product id.
        for (int i = 0; i < m_endSessionOffers.Count; i++)
        {
            if (m_endSessionOffers[i].NotNull() && m_endSessionOffers[i].ProductId == product)
            {
                return m_endSessionOffers[i];
            }
        }
        for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
        {
            if (m_purchaseScreenOffers[i].NotNull() && m_purchaseScreenOffers[i].ProductId == product)
            {
                return m_purchaseScreenOffers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// True from 13:00 local time onward; during the 12 o'clock hour it is still false.
    /// </summary>
    private bool IsTimeAfterLunch()
    {
        return DateTime.Now.Hour > 12;
    }

    /// <summary>
    /// Spends without checking the balance itself; CanAffordPachinko performs that check.
    /// </summary>
    internal void BuyPachinko()
    {
        Game.Inventory.SpendCoins(this.PachinkoCost);
    }

    /// <summary>
    /// Forces a rollover on the next UpdateOffers, and the refresh is stamped with the current
    /// time.
    /// </summary>
    public void DebugHurryPrizes()
    {
        m_forceNewPrizes = true;
    }
    public void DebugHurryPrizeWheel()
    {
        // Moves the wheel's refresh time back by its 0.25-day base. Every ramp interval is shorter
        // than that, so the wheel is due now once its first-time event is registered. The new time
        // is not written to the save.
        m_lastRefreshTimes[1] = System.DateTime.Now.AddDays(-m_intervalsDays[1]);
    }

    /// <summary>
    /// The flag is set before spending, so the rollover happens on the next UpdateOffers call,
    /// whatever the spend's outcome.
    /// </summary>
    internal void BuyHurryNewPrizes()
    {
        m_forceNewPrizes = true;
        Game.Inventory.SpendCoins(this.PachinkoHurryCost);
    }

    /// <summary>
    /// it should have succeeded by the point we use this
    /// still ask it its ok though
    /// </summary>
    /// <returns></returns>
    internal bool CanAffordPachinko()
    {
        return Game.Inventory.CanAfford(PachinkoCost);
    }

    /// <summary>
    /// Checks only the hurry cost; BuyHurryNewPrizes does not check the balance itself.
    /// </summary>
    internal bool CanAffordPachinkoHurry()
    {
        return Game.Inventory.CanAfford(PachinkoHurryCost);
    }

    /// <summary>
    /// The slot is passed through ClampRange on the array before indexing, and the result is null
    /// for a won or empty slot.
    /// </summary>
    public string GetPrize(int slot)
    {
        return m_dailyWinnableCharacters[m_dailyWinnableCharacters.ClampRange(slot)];
    }

    /// <summary>
    /// Promotes the next prize set to current, builds a new next set, fills empty current slots,
    /// saves both, grants a free play and counts the refresh. prizeRefreshCount is read before it
    /// is bumped at the end, so it equals the number of earlier refreshes.
    /// </summary>
    void SelectDailyWinnables()
    {
        int prizeIndex = (int)Game.Stats.GetStatPersistent("prizeRefreshCount");

        // On the second refresh the refresh time is not restamped and the final-prizes check is
        // skipped; only the set promotion below runs.
        if (prizeIndex == 1)//first time the newprizes go up, so the user has played 1 session, they are winning prizes, they now need newprizes and the wheel setup for them
        {
        }
        else
        {

            bool generateCurrentOnly = false;
            // The first refresh and forced refreshes stamp the current time instead of a snapped
            // one.
            if (prizeIndex == 0 || m_forceNewPrizes)
            {
                generateCurrentOnly = true;
            }
            if (Game.Debug.NotNull() && Game.Debug.m_debugTestDailyRollover)
            {
                generateCurrentOnly = true;
            }
            // Once final, the method returns before touching the sets, the save or
            // prizeRefreshCount.
            if (this.IsFinalPrizes())
            {
                return;
            }

            //if there are no prize spots available we need to reject setting more on them otherwise next one spins in wont be found and it does the full logic again
            DateTime savetime = System.DateTime.Now;
            // Example: a last refresh Monday 00:00 with a 1-day interval rolls over Tuesday 00:00.
            // At Thursday 15:00 the span is 2 days 15 hours, Days is 2, so the saved time is
            // Thursday 00:00 and the next rollover is Friday 00:00.
            if (!generateCurrentOnly)
            {
                DateTime roloverTime = this.GetRolloverTime(IntervalType.NEW_PRIZES); //time to tick over to the next batch of prizes
                TimeSpan t = System.DateTime.Now - roloverTime;
                savetime = roloverTime.AddDays(t.Days); //time now - rollovertime = getting to real time current? ADDDAYS makes it current day, but keeps the time of day as the rollover, since the rollover is a lower number, keeps it snapped to 12 midnight or so, instead of arbitrary current time
            }
            Game.Save.SetStringValue(GameSave.KeyString.LAST_PRIZE_UPDATE_TIME, savetime.ToString());
            m_lastRefreshTimes[(int)IntervalType.NEW_PRIZES] = savetime;
        }

        // The next array becomes the current one by reference, carrying any null slots it held; a
        // fresh array then receives the next set.
        m_dailyWinnableCharacters = m_dailyWinnableCharactersNext;
        m_dailyWinnableCharactersNext = new string[NUM_CHARACTERS];

        // While the configured order still holds entries after the current batch, the next set is
        // taken from it; e.g. 12 entries and prizeIndex 1 gives 2*5 = 10 <= 12, so entries 10 and
        // 11 are taken and the set's empty slots are refilled below once it is the current one.
        if ((prizeIndex + 1) * NUM_CHARACTERS <= m_characterInitialPachinkoOrder.Count)
        {
            int startIndex = (prizeIndex + 1) * m_dailyWinnableCharacters.Length;
            for (int i = startIndex; i < startIndex + NUM_CHARACTERS; i++)
            {
                if (i < m_characterInitialPachinkoOrder.Count)
                {
                    m_dailyWinnableCharactersNext[i - startIndex] = m_characterInitialPachinkoOrder[i];
                }
            }
        }
        else
        {

            // Once the configured order is used up, the pool is every locked character not already
            // in the current set.
            List<string> shuffledCharacters = new List<string>(50);
            for (int i = 0; i < Game.Inventory.LockedCharacters.Count; i++)
            {
                bool alreadySpun = false;
                for (int j = 0; j < m_dailyWinnableCharacters.Length; j++)
                {
                    if (Game.Inventory.LockedCharacters[i] == m_dailyWinnableCharacters[j])
                    {
                        alreadySpun = true;
                        break;
                    }
                }
                if (alreadySpun)
                {
                    continue;
                }
                shuffledCharacters.Add(Game.Inventory.LockedCharacters[i]);
            }

            // Empty current slots are filled with random picks from the pool, each removed once
            // picked, so the pool left over holds only characters in neither set.
            for (int i = 0; i < m_dailyWinnableCharacters.Length; i++)
            {
                if (m_dailyWinnableCharacters[i].IsNullOrEmpty() && shuffledCharacters.Count > 0)
                {
                    int randomIndex = UnityEngine.Random.Range(0, shuffledCharacters.Count);
                    m_dailyWinnableCharacters[i] = shuffledCharacters[randomIndex];
                    shuffledCharacters.RemoveAt(randomIndex);
                }
            }

            // The remaining pool and the fresh next array go to Utils.SelectRandomNoRepeat with
            // NUM_CHARACTERS.
            Utils.SelectRandomNoRepeat(NUM_CHARACTERS, m_dailyWinnableCharactersNext, shuffledCharacters);
        }




        // Both sets are stored as JSON arrays slot by slot, null slots included; LoadWinnables
        // later nulls any entry that is no longer locked.
        JSONObject data = JSONObject.Create();
        for (int i = 0; i < m_dailyWinnableCharacters.Length; i++)
        {
            data.Add(m_dailyWinnableCharacters[i]);
        }
        Game.Save.SetStringValue(GameSave.KeyString.DAILY_WINNABLE, data.Print(false));

        JSONObject dataNext = JSONObject.Create();
        for (int i = 0; i < m_dailyWinnableCharactersNext.Length; i++)
        {
            dataNext.Add(m_dailyWinnableCharactersNext[i]);
        }
        Game.Save.SetStringValue(GameSave.KeyString.DAILY_WINNABLE_NEXT, dataNext.Print(false));

        // Each completed refresh grants a free play and bumps prizeRefreshCount, which drives the
        // next prizeIndex and the short first interval.
        Game.Save.SetIntValue(GameSave.KeyInt.HAS_FREE_PACHINKO, 1);
        m_hasFreePachinko = true;
        Game.Stats.AdjustStat("prizeRefreshCount", 1f);

        Game.Instance.SaveData(true);
    }

    /// <summary>
    /// Restarts the wheel timer from now and registers the first-wheel event, which
    /// IsPrizeWheelTime requires before it can report due.
    /// </summary>
    public void RegisterPrizeWheelPlayed()
    {
        m_lastRefreshTimes[(int)IntervalType.PRIZE_WHEEL] = System.DateTime.Now;
        Game.Save.FirstTimeEvents.RegisterTutorialEvent(HintDefines.FIRST_PRIZE_WHEEL);
        Game.Save.SetStringValue(GameSave.KeyString.LAST_WHEEL_UPDATE_TIME, m_lastRefreshTimes[(int)IntervalType.PRIZE_WHEEL].ToString());
    }

    /// <summary>
    /// Returns true whenever the key holds a non-empty string, even if no entry survives. Slots
    /// past the JSON list, or with names not in the locked list, are set to null, and only as many
    /// slots as the shorter array are written.
    /// </summary>
    private bool LoadWinnables(GameSave.KeyString key, string[] outArray)
    {
        string spinPrizesStr = Game.Save.GetStringValue(key);
        if (spinPrizesStr.NotNullOrEmpty())
        {
            JSONObject json = JSONObject.Create(spinPrizesStr);
            for (int i = 0; i < m_dailyWinnableCharacters.Length && i < outArray.Length; i++)
            {
                outArray[i] = null;
                if (json.list != null && i < json.list.Count && Game.Inventory.IsCharacterInLockedList(json.list[i].str))
                {
                    outArray[i] = json.list[i].str;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts current slots with a name that is still not unlocked; won slots are already null and
    /// are skipped.
    /// </summary>
    public int NumPrizesAvailable
    {
        get
        {
            int count = 0;
            for (int i = 0; i < m_dailyWinnableCharacters.Length; i++)
            {
                if (m_dailyWinnableCharacters[i].NotNullOrEmpty() && !Game.Inventory.IsCharacterUnlocked(m_dailyWinnableCharacters[i]))
                {
                    count++;
                }
            }
            return count;
        }
    }

    public bool IsPrizesAvailable
    {
        get
        {
            return NumPrizesAvailable > 0;
        }
    }

    public void ClearRecentPrize()
    {
        m_recentPrizeUnlock = null;
    }

    /// <summary>
    /// Snapshot of m_hasFreePachinko taken by OnPachinkoStart.
    /// </summary>
    private bool m_lastPachinkoWasFree;
    /// <summary>
    /// Reads m_pachinkoCost directly rather than PachinkoCost, and returns 0 when the last start
    /// was free.
    /// </summary>
    public int LastPachinkoSpend
    {
        get { return (m_lastPachinkoWasFree ? 0 : m_pachinkoCost); }
    }

    /// <summary>
    /// The free play is used up at the start, both in memory and in the save, before any result is
    /// known.
    /// </summary>
    public void OnPachinkoStart()
    {
        m_lastPachinkoWasFree = m_hasFreePachinko;
        m_hasFreePachinko = false;
        Game.Save.SetIntValue(GameSave.KeyInt.HAS_FREE_PACHINKO, 0);
    }

    /// <summary>
    /// Unlocks the character, reports the achievement when its set becomes complete, and clears
    /// every current slot holding that name. Returns false and does nothing for a null or empty
    /// name.
    /// </summary>
    public bool WinPrize(string chara)
    {
        if (chara.NotNullOrEmpty())
        {
            Game.Inventory.UnlockCharacter(chara);

            CharacterTemplate template = Game.Entities.GetTemplate<CharacterTemplate>(EntityDefines.CHARACTER, chara);
            if (template.NotNull())
            {
                CharacterSet characterSet = Game.Inventory.GetCharacterSet(template.m_characterSet);
                // A set counts as complete when its unlocked count reaches or passes its total, so
                // the report can repeat on later wins in a full set.
                if (characterSet.NotNull() && characterSet.NumUnlockedCharacters() >= characterSet.GetNumCharacters())
                {
                    Game.GameServices.ReportAchievement(GooglePlayAchievementIds.COLLECT_COMPLETE_SET);
                }
            }

            m_recentPrizeUnlock = chara;
            for (int i = 0; i < m_dailyWinnableCharacters.Length; i++)
            {
                if (m_dailyWinnableCharacters[i] == chara)
                {
                    m_dailyWinnableCharacters[i] = null;
                }
            }

            Game.UI.Pachinko.StopDrumroll();
            Sound.Play(m_soundPrize);
            return true;
        }
        return false;
    }

    /// <summary>
    /// One configured rule for an end-session offer. IsFalse returns true when the rule blocks the
    /// offer, and Offer.IsCurrentlyValid rejects an offer if any rule blocks it.
    /// </summary>
    [System.Serializable]
    public class OfferCondition
    {
        [SerializeField]
        private OfferConditionType m_type;
        [SerializeField]
        private int m_value;

        /// <summary>
        /// Example: COINS_MIN with m_value 100 and 80 session coins returns true, so the offer is
        /// rejected.
        /// </summary>
        public bool IsFalse(Offer offer)
        {
            if (m_type == OfferConditionType.COINS_MIN)
            {
                return (Game.Inventory.SessionCoins < m_value);
            }
            else if (m_type == OfferConditionType.COINS_MAX)
            {
                return (Game.Inventory.SessionCoins >= m_value);
            }
            else if (m_type == OfferConditionType.SCORE_MIN)
            {
                return (Game.Session.Score.Distance < m_value);
            }
            else if (m_type == OfferConditionType.BEAT_FRIEND)
            {
                return Game.Scoreboard.TopFriendBeatenId == null;
            }
            else if (m_type == OfferConditionType.NEAR_NEW_BEST)
            {
                // The threshold is the smaller of 40% of the best and the best minus 200. With a
                // best of 1000 that is min(400, 800) = 400, so a distance of 450 passes. With a
                // best of 250 it is min(100, 50) = 50.
                float myBest = Game.Scoreboard.GetMyBest();
                bool safe = Game.Session.Score.Distance > Mathf.Min(myBest * 0.4f, myBest - 200f);
                return !safe;
            }
            else if (m_type == OfferConditionType.NOT_REVIVED)
            {
                return (Game.Session.HasRevived);
            }
            else if (m_type == OfferConditionType.MIN_SECONDS_SINCE_LAST_AD)
            {
                return Game.AdManager.GetTimeSinceLastInterstitial() < m_value;
            }
            else if (m_type == OfferConditionType.MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL)
            {
                return Game.Stats.GetStatPersistent("sessionsSincePurchaseOffer") < m_value;
            }
            else if (m_type == OfferConditionType.LESS_THAN_X_PRIZES_AVAILABLE)
            {
                // Blocks when the number of available prizes is at or above m_value, so only runs
                // with fewer prizes left see the offer.
                return Game.Offers.NumPrizesAvailable >= m_value;
            }
            else if (m_type == OfferConditionType.DEPRECATED_AD_READY_TO_SHOW)
            {
                return !Game.AdManager.IsReadyToShowInterstitial();
            }
            else if (m_type == OfferConditionType.HIGHEST_PURCHASE_TIER)
            {
                // Example: stored tier 2 with m_value 2 returns false, so the offer passes; stored
                // 3 blocks it; stored 4 blocks every offer with this rule.
                float highestTierPurchased = Game.Stats.GetStatPersistent("highestPurchasedTier");
                if (highestTierPurchased.ToIntIgnoreError() == HIGHEST_PURCHASE_TIER)//this offer wont appear if theyve bought the highest tier
                {
                    return true;
                }
                return (m_value != highestTierPurchased);
            }
            else if (m_type == OfferConditionType.DOESNT_NEED_SESSION_COINS_TO_AFFORD)
            {
                // Blocks a coin-cost offer that the banked total alone cannot cover but the total
                // plus session coins can. Cost 500, total 400 and session 150 is blocked; offers
                // of other cost types pass.
                if (offer.Cost == OfferCostType.COINS && offer.m_costAmount > Game.Inventory.TotalCoins && offer.m_costAmount <= Game.Inventory.TotalCoins + Game.Inventory.SessionCoins)
                {
                    return true;
                }
            }
            else if (m_type == OfferConditionType.MIN_TOTAL_GAME_SESSIONS)
            {
                if (Game.Stats.GetStatPersistent("sessions") < m_value)
                {
                    return true;
                }
            }
            else if (m_type == OfferConditionType.OFFLINE)
            {
                // Passes only when the device reports no internet reachability.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    return true;
                }
            }
            else
            {
                // Unknown types are logged and fall through to false, so they never block.
                Debug.LogError("Unknown OfferConditionType " + m_type);
            }
            return false;
        }

    }

    /// <summary>
    /// Inspector data stores these as integers, so reordering the values changes which rule saved
    /// offers use.
    /// </summary>
    public enum OfferConditionType
    {
        COINS_MIN,
        COINS_MAX,
        SCORE_MIN,
        BEAT_FRIEND,
        NEAR_NEW_BEST,
        NOT_REVIVED,
        MIN_SECONDS_SINCE_LAST_AD,
        MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL,
        LESS_THAN_X_PRIZES_AVAILABLE,
        DEPRECATED_AD_READY_TO_SHOW,
        HIGHEST_PURCHASE_TIER,
        DOESNT_NEED_SESSION_COINS_TO_AFFORD,
        MIN_TOTAL_GAME_SESSIONS,
        OFFLINE,
    }

    /// <summary>
    /// AcceptCurrentOffer switches on these values, and each paid type has its own Complete*
    /// callback.
    /// </summary>
    public enum OfferCostType
    {
        NONE,
        PURCHASE,
        WATCH_AD,
        COINS,
        CHALLENGE
    }

    public enum OfferRewardType
    {
        NONE,
        MULTIPLY_COINS,
        SECOND_CHANCE,
        GET_COINS
    }

    /// <summary>
    /// Shared data for both offer kinds. Subclasses fix or configure Cost and Reward, which drive
    /// AcceptCurrentOffer and ApplyReward.
    /// </summary>
    public abstract class OfferBase
    {
        [SerializeField]
        private string m_id = "uniqueid";
        [SerializeField]
        private string m_displayText = "Offer Text";
        [SerializeField]
        public string m_costProductId = string.Empty;
        [SerializeField]
        public int m_rewardAmount = 1;

        public abstract OfferRewardType Reward { get; }
        public abstract OfferCostType Cost { get; }
        public string m_particleAwarded;
        public string Id { get { return m_id; } }
        /// <summary>
        /// Price string from the store for m_costProductId; an empty value makes a purchase offer
        /// invalid in IsCurrentlyValid.
        /// </summary>
        public string DisplayedPurchaseCost
        {
            get
            {
               return Game.StoreManager.GetProductPriceById(m_costProductId);
            }
        }

        public string DisplayText { get { return m_displayText; } }
        [SerializeField]
        public int m_percentExtra;
        /// <summary>
        /// Compared against highestPurchasedTier and used by GetNonSpecialEquivalent to find the
        /// coin-screen offer at the same tier.
        /// </summary>
        public int m_purchasePriceTier;
        public string ProductId { get { return m_costProductId; } }

    }

    /// <summary>
    /// End-session offer with a configured cost, reward, selection weight and blocking rules.
    /// </summary>
    [System.Serializable]
    public class Offer : OfferBase
    {
        [SerializeField]
        private OfferCostType m_cost;
        [SerializeField]
        private OfferRewardType m_reward;
        /// <summary>
        /// Only shown in the inspector for COINS cost; AcceptCurrentOffer and
        /// DOESNT_NEED_SESSION_COINS_TO_AFFORD read it.
        /// </summary>
        [HeavyDutyInspector.HideConditional("m_cost", new int[] { (int)OfferCostType.COINS })]
        [SerializeField]
        public int m_costAmount = 1;
        [SerializeField]
        private RegrowthSelectionParams m_chance;
        [HeavyDutyInspector.ReorderableList(true)]
        [SerializeField]
        private List<OfferCondition> m_conditions;
        public override OfferRewardType Reward
        {
            get { return m_reward; }
        }

        public override OfferCostType Cost
        {
            get { return m_cost; }
        }

        public RegrowthSelectionParams Chance { get { return m_chance; } }

        public bool IsEmptyOffer
        {
            get { return m_reward == OfferRewardType.NONE; }
        }

        /// <summary>
        /// Checks run in order and the first failure rejects the offer: challenges outside the
        /// editor, any blocking condition, an ad cost without an interstitial ready, a second
        /// chance without a revive node, then a purchase without a store price.
        /// </summary>
        internal bool IsCurrentlyValid()
        {
            if (!UnityEngine.Application.isEditor && m_cost == OfferCostType.CHALLENGE)
            {
                return false; //eliminate challenges in a release build
            }

            for (int i = 0; i < m_conditions.Count; i++)
            {
                if (m_conditions[i].IsFalse(this))
                {
                    return false;
                }
            }

            if (Cost == OfferCostType.WATCH_AD && !Game.AdManager.IsReadyToShowInterstitial())
            {
                return false;
            }
            if (Reward == OfferRewardType.SECOND_CHANCE && !Game.Session.HasReviveNode())
            {
                return false;
            }
            if (Cost == OfferCostType.PURCHASE && Game.StoreManager.GetProductPriceById(ProductId).IsNullOrEmpty())
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Coin-screen product whose cost is always a store purchase and whose reward is always coins.
    /// </summary>
    [System.Serializable]
    public class CoinScreenOffer : OfferBase
    {
        public override OfferRewardType Reward
        {
            get { return OfferRewardType.GET_COINS; }
        }

        public override OfferCostType Cost
        {
            get { return OfferCostType.PURCHASE; }
        }
    }

    /// <summary>
    /// Each notification ID identifies one scheduled notification, so setting it again replaces
    /// that notification.
    /// </summary>
    private const string NOTIFY_SOUND_LUCKY_SLING = "notify_sling";
    private const string NOTIFY_SOUND_PRIZES = "notify_prizes";
    private const string NOTIFY_ICON = "notify_icon";
    private const int NOTIFY_ID_LUCKY_SLING = 1;
    private const int NOTIFY_ID_PRIZES = 2;

    /// <summary>
    /// Rewards only when the current offer's cost is WATCH_AD, since CompleteAdWatched checks that.
    /// </summary>
    private void OnAdComplete()
    {
        CompleteAdWatched(true);
    }

    /// <summary>
    /// Clears shown and pending notifications first, then schedules new ones only when
    /// notifications are accepted.
    /// </summary>
    public void UpdateNotifications()
    {
        NativeUtils.NotificationClearCurrent();

        NativeUtils.NotificationClearPending();

        if (Game.Save.GetNotificationState() == GameSave.NotificationState.ACCEPTED)//will not be called otherwise, but just to make sure
        {
            SetNotifications();
        }
    }

    /// <summary>
    /// Counts next-set names that are still locked; the prize notification uses this count to
    /// decide where " &amp; " goes.
    /// </summary>
    private int GetNumCharactersInNextPrizeSet()
    {
        int count = 0;
        if (m_dailyWinnableCharactersNext.NotNull())
        {
            for (int i = 0; i < m_dailyWinnableCharactersNext.Length; i++)
            {
                if (m_dailyWinnableCharactersNext[i].NotNullOrEmpty() && Game.Inventory.IsCharacterInLockedList(m_dailyWinnableCharactersNext[i]))
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Builds a leading space and then names joined by commas, with " &amp; " before the last.
    /// Example: next set A, null, B, C, null gives " A, B &amp; C". It returns an empty string when
    /// no next-set name is still locked.
    /// </summary>
    private string GetNotificationTextPrizes()
    {
        m_notificationTextBuilder.Clear();
        int charListCount = GetNumCharactersInNextPrizeSet();
        if (charListCount > 0)
        {
            int counter = charListCount;
            m_notificationTextBuilder.Append(' ');
            bool first = true;
            for (int i = 0; i < m_dailyWinnableCharactersNext.Length; i++)
            {
                if (m_dailyWinnableCharactersNext[i].NotNullOrEmpty())
                {
                    CharacterTemplate template = Game.Entities.GetTemplate<CharacterTemplate>(EntityDefines.CHARACTER, m_dailyWinnableCharactersNext[i]);
                    if (template.NotNull())
                    {
                        counter--;
                        if (!first)
                        {
                            if (counter == 0)
                            {
                                m_notificationTextBuilder.Append(" & ");
                            }
                            else
                            {
                                m_notificationTextBuilder.Append(", ");
                            }
                        }
                        string name = StringTable.Localise(template.DisplayName);
                        m_notificationTextBuilder.Append(name.ToTitleCase());
                        first = false;
                    }
                }
            }
        }

        return m_notificationTextBuilder.ToString();
    }

    /// <summary>
    /// The wheel notification is set for its rollover time, or 15 minutes from now if the wheel is
    /// already due, so the time is never in the past.
    /// </summary>
    private void SetNotifications()
    {
        DateTime spinWheel = GetRolloverTime(IntervalType.PRIZE_WHEEL);
        if (this.IsPrizeWheelTime())
        {
            spinWheel = System.DateTime.Now + new TimeSpan(0, 15, 0);
        }



        NativeUtils.NotificationSet(NOTIFY_ID_LUCKY_SLING, StringTable.Localise("GAME/NOTE_LUCKY_SLING_MSG"),
            StringTable.Localise("GAME/NOTE_LUCKY_SLING_TITLE"), NOTIFY_SOUND_LUCKY_SLING,
            NOTIFY_ICON, 0, spinWheel);

        // No prize notification is scheduled once IsFinalPrizes holds, matching IsNewPrizesTime
        // never rolling over then.
        if (!IsFinalPrizes())
        {
            DateTime nextPrizes = GetRolloverTime(IntervalType.NEW_PRIZES);
            NativeUtils.NotificationSet(NOTIFY_ID_PRIZES, GetNotificationTextPrizes(), StringTable.Localise("GAME/NOTE_PRIZES_TITLE"), NOTIFY_SOUND_PRIZES,
                NOTIFY_ICON, 0, nextPrizes);
        }
    }

    internal void RegisterForNotifications()
    {
        Debug.Log("RegisterForNotifications");
    }

    public bool SupportsNotifications()
    {
        return true;
    }

    public bool NotificationPermissionsGranted()
    {
        return false;
    }

    internal void OnBeatFriend()
    {
        Game.Inventory.AddSessionCoins(m_coinsPerFriendPassed);
    }

    /// <summary>
    /// Grants the same per-friend amount; the distance argument does not change it.
    /// </summary>
    internal void OnPassedDistance(float distance)
    {
        Game.Inventory.AddSessionCoins(m_coinsPerFriendPassed);
    }

    /// <summary>
    /// True when every locked character is already available in the current set. For example, 3
    /// locked and 3 available is final, and so is 0 locked with 0 available.
    /// </summary>
    internal bool IsFinalPrizes()
    {
        return this.NumPrizesAvailable >= Game.Inventory.LockedCharacters.Count;
    }

    public bool HasPriorOffer()
    {
        return (m_priorOffer != null);
    }

    /// <summary>
    /// Returns the first offer whose Id matches, or null when none does.
    /// </summary>
    public CoinScreenOffer GetCoinScreenOffer(string offerId)
    {
        for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
        {
            if (m_purchaseScreenOffers[i].Id == offerId)
            {
                return m_purchaseScreenOffers[i];
            }
        }
        return default(CoinScreenOffer);
    }

    /// <summary>
    /// Stashes any current offer into m_priorOffer even when no match is found. The last match by
    /// Id wins because the loop does not stop, and a match starts its store purchase at once.
    /// </summary>
    internal bool CoinScreenOfferPurchase(string offerId)
    {
        if (this.m_currentOffer != null)
        {
            m_priorOffer = this.m_currentOffer;    
        }

        CoinScreenOffer found = null;
        for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
        {
            if (m_purchaseScreenOffers[i].Id == offerId)
            {
                found = m_purchaseScreenOffers[i];
            }
        }
        if (found.NotNull())
        {
            m_currentOffer = found;
            m_currentOfferCompleted = false;
            AcceptCurrentOffer();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the reward amount of the first coin-screen offer at the same price tier, or 0 when
    /// no tier matches.
    /// </summary>
    internal int GetNonSpecialEquivalent(Offer currentOffer)
    {
        for (int i = 0; i < m_purchaseScreenOffers.Count; i++)
        {
            if (m_purchaseScreenOffers[i].m_purchasePriceTier == currentOffer.m_purchasePriceTier)
            {
                return m_purchaseScreenOffers[i].m_rewardAmount;
            }
        }
        return 0;
    }

    internal void OnApplicationPaused()
    {
        UpdateNotifications();
        SaveDeferredPurchases();
    }

    public void OnApplicationUnFocus()
    {
        UpdateNotifications();
        SaveDeferredPurchases();
    }

    /// <summary>
    /// An empty queue writes an empty string, which Init skips on the next load.
    /// </summary>
    private void SaveDeferredPurchases()
    {
        if (m_deferredPurchaseQueue.Count > 0)
        {
            JSONObject data = JSONObject.Create();
            for (int i = 0; i < m_deferredPurchaseQueue.Count; i++)
            {
                data.Add(m_deferredPurchaseQueue[i]);
            }
            Game.Save.SetStringValue(GameSave.KeyString.DEFERRED_PURCHASES, data.ToString());
        }
        else
        {
            Game.Save.SetStringValue(GameSave.KeyString.DEFERRED_PURCHASES, string.Empty);
        }
    }


    /// <summary>
    /// Picks the offer shown after a run, resetting the current and prior offers first. The
    /// sessions stat here still holds the count from before this run.
    /// </summary>
    public void SelectOfferEndSession()
    {
        m_priorOffer = null;//purchasing special offer happens right after the processing of this, so want to show it then just start fresh for next time
        m_currentOffer = null;
        m_currentOfferCompleted = false;
        int sessionsLucky = (int)Game.Stats.GetStatPersistent("luckySessions");
        int sessions = (int)Game.Stats.GetStatPersistent("sessions");//this value is not incremented at the time of querying it, it comes back from the last session

        // No offer after the first session. When luckySessions is 1, the offer with Id
        // luckySlingTime is used, and the last such entry wins.
        if (sessions == 1)
        {
            m_currentOffer = null;
        }
        else if (sessionsLucky == 1)
        {
            for (int i = 0; i < this.m_endSessionOffers.Count; i++)
            {
                if (m_endSessionOffers[i].Id == "luckySlingTime")
                {
                    m_currentOffer = m_endSessionOffers[i];
                }
            }
        }
        else
        {
            // A debug index picks an offer directly, unless it needs an ad and none is ready.
            if (Game.Debug.NotNull() && Game.Debug.m_forceOfferChoice >= 0)
            {
                OfferBase offer = m_endSessionOffers[Game.Debug.m_forceOfferChoice];
                if (offer.Cost != OfferCostType.WATCH_AD || Game.AdManager.IsReadyToShowInterstitial())
                {
                    m_currentOffer = offer;
                }
            }
            // Random selection needs a run longer than 40 and the first prize wheel event already
            // registered.
            if (m_currentOffer == null && Game.Session.Score.Distance > 40)
            {
                if (Game.Save.FirstTimeEvents.IsTutorialEventRegistered(HintDefines.FIRST_PRIZE_WHEEL) && m_endSessionOffers.Count > 0)
                {
                    for (int i = 0; i < m_endSessionOffers.Count; i++)
                    {
                        // Each invalid offer is masked by its index, so only offers that pass
                        // IsCurrentlyValid can be picked.
                        m_offerSelector.SetMaskedByIndex(i, !m_endSessionOffers[i].IsCurrentlyValid());
                    }

                    m_offerSelector.Update();
                    if (m_offerSelector.GetNumValidSelections() > 0)
                    {
                        m_currentOffer = m_offerSelector.SelectObject();
                    }
                }

                if (m_currentOffer.NotNull())
                {
                    // Showing a purchase offer resets sessionsSincePurchaseOffer, which
                    // MIN_GAMES_SINCE_LAST_PURCHASE_SPECIAL then reads.
                    if (m_currentOffer.Cost == OfferCostType.PURCHASE)
                    {
                        Game.Stats.SetStat("sessionsSincePurchaseOffer", 0);
                    }
                }
            }
        }
    }

    public OfferBase GetCurrentOffer()
    {
        return m_currentOffer;
    }

    /// <summary>
    /// Returns the current offer only after ApplyReward has completed it.
    /// </summary>
    public OfferBase GetCurrentOfferAccepted()
    {
        if (m_currentOfferCompleted)
        {
            return m_currentOffer;
        }
        return null;
    }

    /// <summary>
    /// Reports a declined result only for a current offer that was never completed.
    /// </summary>
    internal void DeclineCurrentOffer()
    {
        if (!m_currentOfferCompleted && m_currentOffer != null)
        {
            ProtoAnalytics.OfferResult(m_currentOffer.Id, false);
        }
    }

    public bool HasCurrentOffer()
    {
        return !(m_currentOffer == null);
    }

    /// <summary>
    /// Starts paying the offer's cost; the reward comes later through the matching Complete*
    /// callback. A NONE cost starts nothing, so no reward is applied, and an already completed
    /// offer only logs an error.
    /// </summary>
    internal void AcceptCurrentOffer()
    {
        if (m_currentOffer.NotNull())
        {
            if (m_currentOfferCompleted)
            {
                Debug.LogError("AcceptCurrentOffer: Offer " + GetCurrentOffer().DisplayText + " Already Completed.");
            }
            else
            {
                switch (GetCurrentOffer().Cost)
                {
                    case OfferCostType.NONE:
                        break;
                    case OfferCostType.PURCHASE:
                        // The result comes back through OnProductPurchased, which calls
                        // CompletePurchase when the product id matches.
                        Game.StoreManager.BuyItem(GetCurrentOffer().ProductId);
                        break;
                    case OfferCostType.COINS:
                        Offer co = m_currentOffer as Offer;
                        if (co.NotNull())
                        {
                            if (Game.Inventory.CanAfford(co.m_costAmount))
                            {
                                // CompleteCoinSpend receives the spend result; when the player
                                // cannot afford it, the purchases screen opens instead.
                                Game.Inventory.SpendCoins(co.m_costAmount, CompleteCoinSpend);
                            }
                            else
                            {
                                Game.UI.ShowPurchases();
                            }
                        }
                        break;
                    case OfferCostType.WATCH_AD:
                        // Nothing happens if an interstitial is already showing or none is ready;
                        // completion comes through OnAdComplete.
                        if (!Game.AdManager.IsShowingInterstitial() && Game.AdManager.IsReadyToShowInterstitial())
                        {
                            Game.AdManager.ShowInterstitial();
                        }
                        break;
                    case OfferCostType.CHALLENGE:
                        Game.GameServices.IssueLeaderboardChallenge(Scoreboard.GetLeaderboardIdScore(), "Try beat my score in Sling Kong!", Game.Scoreboard.TopFriendBeatenId);
                        break;
                }
            }
        }
        else
        {
            Debug.LogError("AcceptCurrentOffer: No Current Offer");
        }
    }

    /// <summary>
    /// Rewards only on success when the current offer's cost is COINS, so a stray callback for
    /// another offer kind does nothing.
    /// </summary>
    internal void CompleteCoinSpend(bool success)
    {
        OfferBase offer = GetCurrentOffer();
        if (success && offer.NotNull() && offer.Cost == OfferCostType.COINS)
        {
            ApplyReward(offer);
        }
    }

    /// <summary>
    /// Same guard as the coin spend, for challenge offers.
    /// </summary>
    internal void CompleteChallenge(bool success)
    {
        OfferBase offer = GetCurrentOffer();
        if (success && offer.NotNull() && offer.Cost == OfferCostType.CHALLENGE)
        {
            ApplyReward(offer);
        }
    }

    internal void CompleteAdWatched(bool success)
    {
        OfferBase offer = GetCurrentOffer();
        if (success && offer.NotNull() && offer.Cost == OfferCostType.WATCH_AD)
        {
            ApplyReward(offer);
        }
    }

    /// <summary>
    /// Example: end-session offer X is current, and the player buys coin-screen offer C, so X goes
    /// to prior and C becomes current. On purchase C is rewarded, X is restored as uncompleted and
    /// prior is cleared.
    /// </summary>
    internal void CompletePurchase(string purchaseId)
    {
        OfferBase offer = GetCurrentOffer();
        if (offer.NotNull() && offer.Cost == OfferCostType.PURCHASE && offer.ProductId == purchaseId)
        {
            ApplyReward(offer);
            if (m_priorOffer != null)
            {
                m_currentOffer = m_priorOffer;
                m_currentOfferCompleted = false;
                m_priorOffer = null;
            }
            else
            {
                m_currentOffer = null;//null out if they decided to purchase a specific coins screen offer
            }
            
        }
    }

    /// <summary>
    /// Grants the reward, reports it to analytics with the amount granted, marks the offer
    /// completed, raises OnOfferCompleted, and adds effects for purchases. MULTIPLY_COINS reports
    /// the amount returned by the inventory; NONE and SECOND_CHANCE report 0.
    /// </summary>
    private void ApplyReward(OfferBase offer)
    {
        int amount = 0;
        switch (offer.Reward)
        {
            case OfferRewardType.NONE:
                break;
            case OfferRewardType.MULTIPLY_COINS:
                amount = Game.Inventory.RewardMultiplySessionCoins(offer.m_rewardAmount);
                break;
            case OfferRewardType.SECOND_CHANCE:
                break;
            case OfferRewardType.GET_COINS:
                // Purchased coins go through CoinsPurchased; coins from any other cost go through
                // RewardCoins.
                if (offer.Cost != OfferCostType.PURCHASE)
                {
                    Game.Inventory.RewardCoins(offer.m_rewardAmount);
                }
                else
                {
                    Game.Inventory.CoinsPurchased(offer.m_rewardAmount);
                }
                amount = offer.m_rewardAmount;
                break;
        }
       
        ProtoAnalytics.OfferResult(offer.Id, true);
        ProtoAnalytics.AcceptedOffer(offer.Id, amount);
        m_currentOfferCompleted = true;

        if (OnOfferCompleted != null)
        {
            OnOfferCompleted(true, offer);
        }

        // A purchase reward particle spawns just above the camera's north bound and is parented to
        // the camera, so it moves with the view.
        if (offer.Cost == OfferCostType.PURCHASE)
        {
            string particle = offer.m_particleAwarded;
            EntityParticle reward = Game.Entities.SpawnParticle(particle, new Vector3(0f, Game.Camera.BoundNorth + 1f, 0f)) as EntityParticle;
            reward.transform.parent = Game.Camera.Camera.transform;

            Sound.Play("luckySlingWin");
        }
    }
}
