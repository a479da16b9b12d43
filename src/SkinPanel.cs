/*
 * Shows the bullet skin shop as horizontally swiped pages, one per SkinType, with a top area for
 * the selected skin, a middle title and a bottom area whose buttons or progress board change with
 * the page. OnUIInit reads the skin in use, moves the list to that skin's page and fills each
 * area. OnOpen subscribes to coin, skin-change and swipe events, and OnClose removes the swipe
 * handler and stops the icon-cycling timer. Swipes change m_Index, which the page-dependent
 * methods cast to SkinType to pick their layout. Purchases go through SkinMgr and PlayerInfoMgr,
 * and the affected parts are refreshed afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;
using Qarth;
using DG.Tweening;
using System;
namespace SydaTia.Game
{
    public class SkinPanel : AbstractPanel
    {
        [SerializeField] private UGridListView m_ListView;
        [SerializeField] private Text m_CoinsAmount = null;
        [SerializeField] private Text m_RandomUnlockPrice = null;
        [SerializeField] private Text m_NormalUnlockPrice = null;
        [SerializeField] private Text m_BossName = null;
        [SerializeField] private Text m_ADPurchButtonNum = null;
        [SerializeField] private Text m_MiddleTitle = null;
        [SerializeField] private Text m_ProgressName = null;
        [SerializeField] private Text m_ProgressAmount = null;
        [SerializeField] private Text m_SelectAllOnText = null;
        [SerializeField] private Text m_CommingSoonText = null;
        [SerializeField] private Image m_TopSkinIcon = null;
        [SerializeField] private Image m_ProgressBoard = null;
        [SerializeField] private Image m_MiddleTitleBG = null;
        [SerializeField] private Image[] m_MiddlePageCircles = null;
        [SerializeField] private Button m_BackButton = null;
        [SerializeField] private Button m_NormalPurchButton = null;
        [SerializeField] private Button m_RandomPurchButton = null;
        [SerializeField] private Button m_TopADButton = null;
        [SerializeField] private Button m_ADCoinsButton = null;
        [SerializeField] private Toggle m_SelectAllButton = null;
        [SerializeField] private GameObject m_BottomButtonGroup = null;
        [SerializeField] private GameObject m_ProgressGroup = null;
        [SerializeField] private GameObject m_BossDiscriptionGroup = null;
        [SerializeField] private GameObject m_RandomPurchMask = null;
        [SerializeField] private Animator m_TopIconAnim = null;

        /// <summary>
        /// Id of the timer that cycles the top icon while select-all is on; -1 means none is
        /// running, and every cancel resets it so the toggle and OnOpen can tell whether to start
        /// one.
        /// </summary>
        private int m_SelectAllSkinsTimer = -1;

        /// <summary>
        /// Looping pulse tween on one bottom button, kept so each refresh can kill the old loop
        /// before starting a new one, leaving at most one running.
        /// </summary>
        private DG.Tweening.Sequence BottomButtonAnimSequence = null;

        /// <summary>
        /// Loader allocated in OnUIInit and passed to the silhouette helper when a locked skin's
        /// icon is tinted.
        /// </summary>
        private ResLoader m_Loader;
        /// <summary>
        /// Root of a list page; OnCellRender overwrites it with each page rendered, and the random
        /// purchase fetches it again for m_Index before use.
        /// </summary>
        private Transform m_ViewRoot;

        /// <summary>
        /// Current page index, also used as that page's SkinType value, so page order follows the
        /// enum order; swipes keep it between 0 and the page count minus one.
        /// </summary>
        private int m_Index;


        /// <summary>
        /// Skin shown in the top area; several methods treat null as a slot that is not available
        /// yet and show the coming-soon state.
        /// </summary>
        public TDBullectTheme CurrentSelectedSkinData
        {
            get;
            set;
        }

        /// <summary>
        /// Cell currently marked as selected; the select-all toggle calls into it.
        /// </summary>
        public SkinCell CurrentSelectedSkinCell
        {
            get;
            set;
        }

        protected override void OnUIInit()
        {
            //每个panel单独分配
            CurrentSelectedSkinData = TMonoSingleton<SkinMgr>.S.GetCurrentUsedSkinData();

            // Created here, before any icon update can need it for the silhouette material.
            m_Loader = ResLoader.Allocate("temp");

            //刷新随机解锁按钮状态
            UpdateRandomPurchButtonState();
            //初始化ListView
            m_ListView.SetCellRenderer(OnCellRender);
            // One page is created per entry of SkinsDic, and OnCellRender fills each page as the
            // list view renders it.
            m_ListView.SetDataCount(TMonoSingleton<SkinMgr>.S.SkinsDic.Count);
            //初始化中间联动选项
            InitPageInfo();
            // InitPageInfo has to run first: it sets m_Index to the page of the skin in use, which
            // this lookup and the later page refreshes depend on.
            m_ViewRoot = m_ListView.GetCellRootByIndex(m_Index);
            //初始化硬币数量
            UpdateCoinsText(0);
            
            // The 0 passed to these Update methods only fills the event-key parameter their event
            // signature requires; here they are called directly.
            UpdateTopSkinIcon(0);
            //更新顶部按钮状态
            UpdateTopGroup(0);
            //更新底部按钮动画
            UpdateBottomButtonAnim(0);
            UpdateBossName(0);

            // Middle title, bottom group and progress are filled for the page chosen by
            // InitPageInfo.
            UpdatePanelInfo();
            UpdateUnlockProgress();

            // Sets the AD buttons' availability and, through it, rebuilds the bottom pulse with
            // that availability known.
            ADReadyWithButton();

            m_BackButton.onClick.AddListener(CloseSelfPanel);
            m_NormalPurchButton.onClick.AddListener(NormalPurchButtonEvent);
            m_RandomPurchButton.onClick.AddListener(RandomPurchButtonEvent);
            m_ADCoinsButton.onClick.AddListener(ADCoinsAddButtonEvent);
            m_TopADButton.onClick.AddListener(ADPurchButtonEvent);
            m_SelectAllButton.onValueChanged.AddListener(SelectAllButonEvent);
        }

        protected override void OnOpen()
        {
            // Coin changes refresh both the coin text and which bottom button pulses, since the
            // pulse depends on the balance; a skin change refreshes the whole top area.
            RegisterEvent(EventID.OnCoinsAdd, UpdateCoinsText);
            RegisterEvent(EventID.OnCoinsAdd, UpdateBottomButtonAnim);
            RegisterEvent(EventID.ChangeBullect, UpdateTopSkinIcon);

            // Swipes are heard only while the panel is open; OnClose removes the same handler.
            EasyTouch.On_SwipeEnd += OnSwipeEvent;
            // Setting isOn fires onValueChanged when the stored value differs, which runs
            // SelectAllButonEvent and may start the cycling timer; a toggle already on starts it
            // here.
            m_SelectAllButton.isOn = DataClassHandler<GameData>.data.GetSelectAllSkins();
            if (m_SelectAllButton.isOn && m_SelectAllSkinsTimer < 0)
            {
                SelectAllButonEvent(true);
            }
        }
        protected override void OnClose()
        {
            base.OnClose();

            EasyTouch.On_SwipeEnd -= OnSwipeEvent;

            // Stopping the cycling timer keeps it from changing the icon while the panel is
            // closed, and resetting the id lets OnOpen start a fresh one.
            if (m_SelectAllSkinsTimer>=0)
            {
                Timer.S.Cancel(m_SelectAllSkinsTimer);
                m_SelectAllSkinsTimer = -1;
            }
        }

        /// <summary>
        /// Swiping left (negative x) moves to the next page and swiping right to the previous one;
        /// a swipe at either end returns early, and zero x does nothing. Example with three pages:
        /// on page 2 a left swipe returns at once; on page 1 it fades circle 1 to 2, moves the list
        /// to page 2 and refreshes the page parts.
        /// </summary>
        void OnSwipeEvent(Gesture gesture)
        {
            Vector2 inputVec = gesture.swipeVector;
            int MaxIndex = TMonoSingleton<SkinMgr>.S.SkinsDic.Count - 1;
            if (inputVec.x < 0)
            {
                if (m_Index >= MaxIndex) return;
                int nowIndex = m_Index;
                // The circle tween needs the old index, so it runs before m_Index changes.
                UpdatePageCircle(nowIndex, Mathf.Min(nowIndex + 1, MaxIndex));
                m_Index = Mathf.Min(m_Index + 1, MaxIndex);
                m_ListView.MoveByIndex(m_Index);

                var cell = m_ListView.GetCellRootByIndex(m_Index);

                UpdatePanelInfo();
            }
            else if (inputVec.x > 0)
            {
                if (m_Index <= 0) return;
                int nowIndex = m_Index;
                UpdatePageCircle(nowIndex, Mathf.Max(nowIndex - 1, 0));
                m_Index = Mathf.Max(m_Index - 1, 0);
                m_ListView.MoveByIndex(m_Index);

                var cell = m_ListView.GetCellRootByIndex(m_Index);
                UpdatePanelInfo();
            }
        }



        /// <summary>
        /// Shows the balance from PlayerInfoMgr; the arguments are unused and exist so the method
        /// fits the event handler signature.
        /// </summary>
        void UpdateCoinsText(int key,params object[] param)
        {
            m_CoinsAmount.text = PlayerInfoMgr.playerCoins.ToString();
        }


        /// <summary>
        /// Runs for each page the list view renders; random purchase takes the root of the page in
        /// view.
        /// </summary>
        private void OnCellRender(Transform root, int index)
        {
            m_ViewRoot = root;
            InitSkinCell(root, index);
        }


        /// <summary>
        /// Gives a page its skin cells and hands them to the page's SkinCellContainer with the page
        /// index cast to SkinType. A page with fewer than 16 children gets 16 pooled cells added
        /// first; both paths re-read the child list so the container sees the cells just added.
        /// </summary>
        private void InitSkinCell(Transform root, int index)
        {

            List<Transform> CellList = root.GetChildTrsList();
            if (CellList.Count < 16)
            {
                CreateSkinCell(root, 16);
                root.GetComponent<SkinCellContainer>().InitCellContainer(this, root.GetChildTrsList(), (SkinType)index);
                return;
            }
            root.GetComponent<SkinCellContainer>().InitCellContainer(this, root.GetChildTrsList(), (SkinType)index);
        }


        /// <summary>
        /// Takes Amount cells from the pool and parents them under root. SetParent keeps world
        /// placement by default, so local z, scale and rotation are reset afterwards to lay each
        /// cell flat and unscaled in the grid.
        /// </summary>
        private void CreateSkinCell(Transform root, int Amount)
        {
            for (int i = 0; i < Amount; i++)
            {
                GameObject Cell = TMonoSingleton<GameObjectPoolMgr>.S.Allocate("SkinCell");
                Cell.transform.SetParent(root);
                Cell.transform.SetLocalZ(0.0f);
                Cell.transform.localScale = Vector3.one;
                Cell.transform.rotation = Quaternion.identity;
            }
        }


        /// <summary>
        /// Redraws the top icon for CurrentSelectedSkinData, then the top controls and boss name.
        /// While select-all is on it returns at once because the cycling timer drives the icon. An
        /// unlocked skin shows its plain icon; a locked one gets a dark-blue silhouette and, if its
        /// specailSpriteName is not the text "Null", that sprite instead of the normal icon. No
        /// skin data shows the coming-soon sprite in the same dark blue.
        /// </summary>
        void UpdateTopSkinIcon(int key,params object[] param)
        {
            if (DataClassHandler<GameData>.data.GetSelectAllSkins())return;
            if (CurrentSelectedSkinData != null)
            {
                //更新顶部图标
                var isUnlocked = TMonoSingleton<SkinMgr>.S.isSkinUnlockedWithID(CurrentSelectedSkinData.id);
                if (isUnlocked)
                {
                    // Clearing the material removes a silhouette left from an earlier locked skin.
                    m_TopSkinIcon.material = null;
                    m_TopSkinIcon.color = new Color(1, 1, 1);
                }
                else
                {
                    SpriteSilhouetteHelper.SetSilhouetteWithColor(new Color32(8, 41, 107, 255), ref m_TopSkinIcon, m_Loader);
                }

                string strSkinPath = null;

                if (!isUnlocked && (CurrentSelectedSkinData.specailSpriteName != "Null"))
                {
                    strSkinPath = CurrentSelectedSkinData.specailSpriteName;
                    m_TopSkinIcon.sprite = FindSprite(strSkinPath);
                }
                else
                {                 
                    strSkinPath = TMonoSingleton<SkinMgr>.S.GetIconStringWithID(CurrentSelectedSkinData.id);
                    m_TopSkinIcon.sprite = FindSprite(strSkinPath);
                }
            }
            else
            {
                m_TopSkinIcon.sprite = FindSprite("Skin_ComingSoon");
                m_TopSkinIcon.color = new Color32(8, 41, 107, 255);
                m_TopSkinIcon.material = null;
            }
            TopIconAnimOnSelected();
            UpdateTopGroup(0);
            UpdateBossName(0);
        }

        /// <summary>
        /// Starts on the page of the skin in use: its type string becomes the SkinType index, the
        /// list jumps there without animation and only that page's circle gets the highlight color.
        /// CurrentSelectedSkinData must not be null here.
        /// </summary>
        void InitPageInfo()
        {
            //获取传入 SkinType
            int chosenSkinType = (int)SkinMgr.StringToType(CurrentSelectedSkinData.type);
            m_Index = chosenSkinType;
            m_ListView.GetComponent<UGridListViewModel1>().FastMoveToIndex(m_Index);
            for (int i = 0; i < m_MiddlePageCircles.Length; i++)
            {
                if (i == m_Index)
                {
                    m_MiddlePageCircles[i].color = new Color32(142, 235, 255, 255);
                }
                else
                {
                    m_MiddlePageCircles[i].color = new Color32(8, 41, 107, 255);
                }
            }
        }


        /// <summary>
        /// Refreshes the parts that depend on the page rather than on the selected skin.
        /// </summary>
        void UpdatePanelInfo()
        {
            //转成SkinType
            SkinType type = (SkinType)m_Index;
            UpdateMiddleGroup(type);
            UpdateBottomGroup(type);
            UpdateUnlockProgress();
        }

        /// <summary>
        /// Chooses the top controls for the page. Select-all hides them all. On the coins page the
        /// coin purchase button shows only for a locked skin, on the AD page the AD button does the
        /// same and also shows its remaining count, and on the boss page the description group
        /// always shows, with the coming-soon text when there is no skin data.
        /// </summary>
        void UpdateTopGroup(int key, params object[] param)
        {
            if (DataClassHandler<GameData>.data.GetSelectAllSkins())
            {
                m_NormalPurchButton.gameObject.SetActive(false);
                m_TopADButton.gameObject.SetActive(false);
                m_BossDiscriptionGroup.SetActive(false);
                m_CommingSoonText.gameObject.SetActive(false);
                return;
            }
            bool isUnlockData = false;
            if (CurrentSelectedSkinData != null)
            {
                isUnlockData = TMonoSingleton<SkinMgr>.S.isSkinUnlockedWithID(CurrentSelectedSkinData.id);
            }
            else
            {
                isUnlockData = false;
            }
            switch ((SkinType)m_Index)
            {
                case SkinType.Coins1:
                    {
                        // ButtonActiveAnim runs before SetActive so it still sees the old
                        // visibility and pops the button only when it goes from hidden to shown.
                        ButtonActiveAnim(m_NormalPurchButton.transform, isUnlockData,false);
                        m_NormalPurchButton.gameObject.SetActive(!isUnlockData);
                        m_TopADButton.gameObject.SetActive(false);
                        m_BossDiscriptionGroup.SetActive(false);
                        m_CommingSoonText.gameObject.SetActive(false);
                        break;
                    }
                case SkinType.AD4:
                    {
                        m_NormalPurchButton.gameObject.SetActive(false);
                        ButtonActiveAnim(m_TopADButton.transform, isUnlockData, false);
                        m_TopADButton.gameObject.SetActive(!isUnlockData);
                        m_BossDiscriptionGroup.SetActive(false);
                        m_CommingSoonText.gameObject.SetActive(false);
                        UpdateADPurchButtonNum();
                        break;
                    }
                case SkinType.Boss:
                    {
                        m_NormalPurchButton.gameObject.SetActive(false);
                        m_TopADButton.gameObject.SetActive(false);
                        ButtonActiveAnim(m_BossDiscriptionGroup.transform, null, true);
                        m_BossDiscriptionGroup.SetActive(true);
                        m_CommingSoonText.gameObject.SetActive(CurrentSelectedSkinData == null);
                        break;
                    }
                default:
                    {
                        Debug.LogError("SkinPannelError: Wrong Type");
                        break;
                    }
            }
        }

        void UpdateMiddleGroup(SkinType type)
        {
            Qarth.Gradient middlePanelgradient = m_MiddleTitleBG.GetComponent<Qarth.Gradient>();
            switch (type)
            {
                case SkinType.Coins1:
                    {
                        middlePanelgradient.topColor = new Color32(2, 162, 227, 255);
                        middlePanelgradient.bottomColor = new Color32(20, 197, 250, 255);
                        m_MiddleTitle.text = "GET FOR COINS";
                        break;
                    }
                case SkinType.AD4:
                    {
                        middlePanelgradient.topColor = new Color32(252, 150, 52, 255);
                        middlePanelgradient.bottomColor = new Color32(243, 191, 86, 255);
                        m_MiddleTitle.text = "WATCH VEDIO";
                        break;
                    }
                case SkinType.Boss:
                    {
                        middlePanelgradient.topColor = new Color32(248, 73, 145, 255);
                        middlePanelgradient.bottomColor = new Color32(254, 132, 145, 255);
                        m_MiddleTitle.text = "BOSS BULLETS";
                        break;
                    }
                default:
                    {
                        Debug.LogError("SkinPannelError: Wrong Type");
                        break;
                    }
            }

            // Switching the component off and on after setting the colors makes it apply them to
            // the title background.
            middlePanelgradient.enabled = false;
            middlePanelgradient.enabled = true;
        }

        /// <summary>
        /// Chooses the bottom area per page: the coins page shows the random purchase and AD coins
        /// buttons, the other pages a progress board with a page-specific sprite and caption. The
        /// shown group pops in on every page change, since ingoreAll skips the visibility checks.
        /// </summary>
        void UpdateBottomGroup(SkinType type)
        {
            switch (type)
            {
                case SkinType.Coins1:
                    {
                        ButtonActiveAnim(m_BottomButtonGroup.transform, null, null, true);
                        m_RandomPurchButton.gameObject.SetActive(true);
                        m_ADCoinsButton.gameObject.SetActive(true);
                        m_ProgressGroup.SetActive(false);
                        break;
                    }
                case SkinType.AD4:
                    {
                        m_RandomPurchButton.gameObject.SetActive(false);
                        m_ADCoinsButton.gameObject.SetActive(false);
                        ButtonActiveAnim(m_ProgressGroup.transform, null, null, true);
                        m_ProgressGroup.SetActive(true);
                        m_ProgressBoard.sprite = FindSprite("ProgressBoard_Blue");
                        m_ProgressName.text = "BULLEDTS UNLOCKED";
                        break;
                    }
                case SkinType.Boss:
                    {
                        m_RandomPurchButton.gameObject.SetActive(false);
                        m_ADCoinsButton.gameObject.SetActive(false);
                        ButtonActiveAnim(m_ProgressGroup.transform, null, null, true);
                        m_ProgressGroup.SetActive(true);
                        m_ProgressBoard.sprite = FindSprite("ProgressBoard_Pink");
                        m_ProgressName.text = "BOSSES DEFEATED";
                        break;
                    }
                default:
                    {
                        Debug.LogError("SkinPannelError: Wrong Type");
                        break;
                    }
            }
        }

        /// <summary>
        /// Fades the old circle to dark blue and the new one to the highlight color together over
        /// 0.2 seconds; equal indices mean nothing changed.
        /// </summary>
        void UpdatePageCircle(int nowIndex, int nextIndex)
        {
            if (nowIndex == nextIndex) return;
            DOTween.Sequence().
                Join(m_MiddlePageCircles[nowIndex].DOColor(new Color32(8, 41, 107, 255), 0.2f)).
                Join(m_MiddlePageCircles[nextIndex].DOColor(new Color32(142, 235, 255, 255), 0.2f)).SetAutoKill(true);
        }

        /// <summary>
        /// Shows the count SkinMgr reports for the selected skin's AD unlock; without skin data the
        /// text is left unchanged.
        /// </summary>
        void UpdateADPurchButtonNum()
        {
            if (CurrentSelectedSkinData == null) return;
            m_ADPurchButtonNum.text = string.Format("{0} LEFT", TMonoSingleton<SkinMgr>.S.GetADUnlcokSkinsNum(CurrentSelectedSkinData.id));
        }


        /// <summary>
        /// Enables both AD buttons at full opacity only when the "Reward0" ad is ready, otherwise
        /// disables and half-fades them. The bottom pulse is rebuilt afterwards because its choice
        /// reads the AD coins button's interactable state.
        /// </summary>
        void ADReadyWithButton()
        {
            if (AdsMgr.S.GetAdInterface("Reward0").isAdReady)
            {
                m_ADCoinsButton.interactable = true;
                m_TopADButton.interactable = true;
                m_ADCoinsButton.GetComponent<CanvasGroup>().alpha = 1.0f;
                m_TopADButton.GetComponent<CanvasGroup>().alpha = 1.0f;
            }
            else
            {
                m_ADCoinsButton.interactable = false;
                m_TopADButton.interactable = false;
                m_ADCoinsButton.GetComponent<CanvasGroup>().alpha = 0.5f;
                m_TopADButton.GetComponent<CanvasGroup>().alpha = 0.5f;
            }
            UpdateBottomButtonAnim(0);
        }


        /// <summary>
        /// Only a boss skin writes its name; other skin types leave the text as it was, and no skin
        /// data shows the coming-soon text.
        /// </summary>
        void UpdateBossName(int key,params object[] param)
        {
            if (CurrentSelectedSkinData == null)
            {
                m_BossName.text = "Comming Soon!";
                return;
            }
            SkinType type = SkinMgr.StringToType(CurrentSelectedSkinData.type);
            if (type == SkinType.Boss)
            {
                m_BossName.text = CurrentSelectedSkinData.bossName;
            }
        }

        void UpdateUnlockProgress()
        {
            m_ProgressAmount.text = TMonoSingleton<SkinMgr>.S.GetProgress((SkinType)m_Index);
        }

        /// <summary>
        /// Disables and half-fades the random purchase button once every skin of the current page
        /// is unlocked; nothing here turns it back on.
        /// </summary>
        void UpdateRandomPurchButtonState()
        {
            if (TMonoSingleton<SkinMgr>.S.isAllSkinsUnlocked((SkinType)m_Index))
            {
                m_RandomPurchButton.interactable = false;
                m_RandomPurchButton.GetComponent<CanvasGroup>().alpha = 0.5f;
            }
        }

        void TopIconAnimOnSelected()
        {
            m_TopIconAnim.SetTrigger("Selected");
        }

        /// <summary>
        /// Keeps at most one pulsing bottom button. With at least 250 coins the random purchase
        /// button pulses unless the page has nothing left to unlock; below 250 the AD coins button
        /// pulses if it is interactable. Each loop grows to 1.05 and back twice in 0.6 seconds and
        /// repeats without end after a 0.5 second delay. Example: 300 coins on a page with locked
        /// skins pulses the random button; 120 coins with no ad ready pulses nothing.
        /// </summary>
        void UpdateBottomButtonAnim(int key,params object[] param)
        {
            Transform initTrans = null;
            if (BottomButtonAnimSequence!=null)
            {
                BottomButtonAnimSequence.Kill(false);
                BottomButtonAnimSequence = null;
            }


            if (PlayerInfoMgr.playerCoins >= 250)
            {
                if (!TMonoSingleton<SkinMgr>.S.isAllSkinsUnlocked((SkinType)m_Index))
                {
                    initTrans = m_RandomPurchButton.transform;
                }
            }
            else
            {
                if (m_ADCoinsButton.interactable)
                {
                    initTrans = m_ADCoinsButton.transform;
                }
            }

            if (initTrans == null) return;
            BottomButtonAnimSequence = DOTween.Sequence().
                   Append(initTrans.DOScale(1.05f, 0.15f)).
                   Append(initTrans.DOScale(1f, 0.15f)).
                   Append(initTrans.DOScale(1.05f, 0.15f)).
                   Append(initTrans.DOScale(1f, 0.15f)).SetDelay(0.5f).
                   SetLoops(-1);
        }


        /// <summary>
        /// Pops body in when it is about to appear. ingoreAll pops unconditionally. Otherwise
        /// nothing happens if body is already active; when it is inactive, ignoreUnlock false pops
        /// only for isUnlock false (a locked skin), ignoreUnlock true pops whatever isUnlock is,
        /// and ignoreUnlock null never pops. Example: a hidden coin purchase button for a locked
        /// skin gets false and false, so it pops.
        /// </summary>
        void ButtonActiveAnim(Transform body, bool? isUnlock,bool? ignoreUnlock = false,bool ingoreAll = false)
        {
            if (ingoreAll)
            {
                BodyActiveAnim(body);
                return; 
            }
            bool isActive = body.gameObject.activeSelf;
            if (ignoreUnlock != true && ignoreUnlock != null && !isActive)
            {
                if (isUnlock != true && isUnlock != null)
                {
                    BodyActiveAnim(body);
                    return;
                }
            }

            if (ignoreUnlock == true && ignoreUnlock != null && !isActive)
            {
                BodyActiveAnim(body);
                return;
            }
        }

        /// <summary>
        /// Starts body at half size and tweens it to 1.05, 0.985 and finally 1 over 0.4 seconds,
        /// giving a short overshoot.
        /// </summary>
        void BodyActiveAnim(Transform body)
        {
            body.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            DOTween.Sequence()
                .Append(body.DOScale(1.05f, 0.15f))
                .Append(body.DOScale(0.985f, 0.15f))
                .Append(body.DOScale(1f, 0.1f)).SetAutoKill(true);
        }

        /// <summary>
        /// Shows the first unlocked skin's icon at once, then posts a repeating timer whose ticks
        /// step through the unlocked skins. The value the timer passes is taken modulo the unlocked
        /// count, read again on every tick, so the icons wrap around: with 3 unlocked skins a value
        /// of 4 shows position 1. At least one unlocked skin is needed for the first lookup.
        /// </summary>
        void SelectAllSkinAnim()
        {
            int firstSkinID =TMonoSingleton<SkinMgr>.S.GetUnlockSkinsID()[0];
            string firstSkinIconString = TMonoSingleton<SkinMgr>.S.GetIconStringWithID(firstSkinID);
            m_TopSkinIcon.sprite = FindSprite(firstSkinIconString);

            //Timer
            m_SelectAllSkinsTimer = TMonoSingleton<Timer>.S.Post2Really((index) => {
                index %= TMonoSingleton<SkinMgr>.S.GetUnlockSkinsID().Count;
                int skinID = TMonoSingleton<SkinMgr>.S.GetUnlockSkinsID()[index];
                string skinIconString = TMonoSingleton<SkinMgr>.S.GetIconStringWithID(skinID);
                m_TopSkinIcon.sprite = FindSprite(skinIconString);
            },0.5f,-1);

        }

        /// <summary>
        /// Spends 500 coins to unlock the selected skin when the balance covers it; otherwise
        /// nothing is bought. Progress and the random button state are refreshed either way.
        /// </summary>
        void NormalPurchButtonEvent()
        {
            bool BuySuccess = PlayerInfoMgr.playerCoins >= 500;
            if (BuySuccess)
            {
                TMonoSingleton<SkinMgr>.S.UnlockThemeWithID(CurrentSelectedSkinData.id, true);
                PlayerInfoMgr.AddCoins(-500);
            }
            UpdateRandomPurchButtonState();
            UpdateUnlockProgress();
        }
        /// <summary>
        /// Spends 250 coins on a random locked skin of the current page. A mask covers the panel
        /// while the container plays its pick animation, and the coins are deducted only in the
        /// completion callback, together with refreshing the button and progress.
        /// </summary>
        void RandomPurchButtonEvent()
        {
            bool BuySuccess = PlayerInfoMgr.playerCoins >= 250;
            if (BuySuccess)
            {
                m_RandomPurchMask.SetActive(true);
                // The locked list is taken at the click, so the animation picks among skins still
                // locked then.
                List<TDBullectTheme> Skins = TMonoSingleton<SkinMgr>.S.GetLockSkinsWithType((SkinType)m_Index);

                m_ViewRoot = m_ListView.GetCellRootByIndex(m_Index);
                m_ViewRoot.GetComponent<SkinCellContainer>().ResetSelectedState();
                m_ViewRoot.GetComponent<SkinCellContainer>().RandomPurchAnim(Skins, () => { 
                    UpdateRandomPurchButtonState();
                    UpdateUnlockProgress();
                    PlayerInfoMgr.AddCoins(-250);

                    // The mask stays up until a one-second scale tween on the panel completes,
                    // holding input back for a second after the animation ends.
                    base.transform.DOScale(1.0f, 1f).OnComplete(() =>
                    m_RandomPurchMask.SetActive(false));
                }, 0.04f, 0.75f);
                return;
            }
            UpdateRandomPurchButtonState();
            UpdateUnlockProgress();
        }
        /// <summary>
        /// Shows the rewarded ad only when the "Reward0" ad is ready; the 50-coin reward is granted
        /// only when the callback reports both a click and completion.
        /// </summary>
        void ADCoinsAddButtonEvent()
        {
            if(AdsMgr.S.GetAdInterface("Reward0").isAdReady)
            { 
                AdDisplayer.Builder()
                    .SetForceShow(true)
                    .SetPlacementID(Define.ADCOINSADD_REWARD)
                    .SetOnAdShowResultCallback((bAdClick, bComplete, s)=> 
                    { 
                        if (bAdClick && bComplete)
                        {
                            AfterADCoinsAddButtonEvent();
                        }
                       
                    })
                    .Show("AD_CoinsAdd_REWARD");
            }
        }

        void AfterADCoinsAddButtonEvent()
        {
            PlayerInfoMgr.AddCoins(50);
            ADReadyWithButton();
        }

        /// <summary>
        /// Has no readiness check of its own; the button's interactable state set by
        /// ADReadyWithButton gates the click. Only a clicked and completed ad unlocks the selected
        /// skin.
        /// </summary>
        void ADPurchButtonEvent()
        {
                AdDisplayer.Builder()
                    .SetForceShow(true)
                    .SetPlacementID(Define.ADSKINS_REWARD)
                    .SetOnAdShowResultCallback((bAdClick, bComplete, s) =>
                    {
                        if (bAdClick && bComplete)
                        { 
                            AfterADPurchButtonEvent();
                        }
                    })
                    .Show("AD_Skins_REWARD");
        }

        void AfterADPurchButtonEvent()
        {
            TMonoSingleton<SkinMgr>.S.UnlockThemeWithID(CurrentSelectedSkinData.id, true);
            UpdateADPurchButtonNum();
            ADReadyWithButton();
        }

        /// <summary>
        /// Stores the choice in GameData. Turning it on clears any silhouette, hides the top
        /// controls, starts the icon cycle and removes the selected cell's highlight; turning it
        /// off, only when a cycle is running, stops it and restores the selected skin's icon and
        /// cell state. CurrentSelectedSkinCell must be set before either path reaches it.
        /// </summary>
        void SelectAllButonEvent(bool isOn)
        {
            DataClassHandler<GameData>.data.SetSelectAllSkins(isOn);
            m_SelectAllOnText.gameObject.SetActive(isOn);
            if (isOn)
            {
                m_TopSkinIcon.color = new Color(1, 1, 1);
                m_TopSkinIcon.material = null;

                UpdateTopGroup(0);
                SelectAllSkinAnim();
                CurrentSelectedSkinCell.SetBoardSelectedWithAnim(false);
            }
            else
            {
                if (m_SelectAllSkinsTimer >= 0)
                {
                    Timer.S.Cancel(m_SelectAllSkinsTimer);
                    m_SelectAllSkinsTimer = -1;
                    
                    UpdateTopSkinIcon(0);
                    CurrentSelectedSkinCell.UpdateCellState(0);
                }
            }
        }

        /// <summary>
        /// Setting isOn runs SelectAllButonEvent through onValueChanged only when the value
        /// actually changes.
        /// </summary>
        public void UpdateSelectAllButtonState(bool isOn)
        {
            m_SelectAllButton.isOn = isOn;
        }
    }

}
