/*
 * Builds and runs a scrollable shop window. Awake instantiates the trader, value-pack holder,
 * promo holder, open-cases section and two pack sections into one vertical layout. OnEnable reads
 * the shop's active bundles, spawns matching offer prefabs from contentList and subscribes to
 * resume and bundle-bought events, and OnDisable unsubscribes. Init must set openState before
 * Show, which then scrolls to that section through ScrollToTransform and ScrollToPosition. Buying
 * a bundle collapses its offer in CoHideContent, and opening a box makes Hide run a
 * synchronization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Billing;

public class AssistantPackShopMenu : WindowMenu
{
	[SerializeField] private TextV2 caption;
	[SerializeField] private QuestRewardCard panelPrefab;
	[SerializeField] private List<Sprite> imagesBoxes;
	[SerializeField] private List<Sprite> goldImages;
	[SerializeField] private List<Sprite> valuePackImages;

	/// <summary>
	/// Pairs of content type and prefab; both spawn methods take the first entry whose ContentType
	/// matches.
	/// </summary>
	[SerializeField] private List<AssistantPackShopContent.ShopContent_relation> contentList;
	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private RectTransform wideMask;
	[SerializeField] private VerticalLayoutGroup scrollGroup;

	/// <summary>
	/// Delay, duration and ease of the collapse that CoHideContent plays after a bundle is bought.
	/// </summary>
	[SerializeField] private float contentHideBeforeStart;
	[SerializeField] private float contentHideTimeHide;
	[SerializeField] private Ease contentHideEase;

	[SerializeField] private ShopMenuSection prefabShopMenuSection;
	[SerializeField] private RectTransform prefabContentHolder;
	[SerializeField] private TraderContent prefabTraderContent;
	[SerializeField] private OpenCasesSection prefabOpenCasesSection;
	[SerializeField] private RawImage craftRewardFade;

	public TraderContent TraderContent { get; private set; }

	public bool IsContentVisible
	{
		// Reflects only the promo holder, which OnEnable activates when a promo type is required
		// and OnDisable deactivates.
		get { return promoContentHolder.gameObject.activeSelf; }
	}

	/// <summary>
	/// Kept in pack index order, so an index from FindCurrencyPackIndex selects the matching card.
	/// </summary>
	private List<QuestRewardCard> currencyPanels = new List<QuestRewardCard>();

	/// <summary>
	/// Set by TryOpenBox when the open menu is presented, cleared on Show, and checked on Hide.
	/// </summary>
	private bool needSyncOnHide;
	/// <summary>
	/// Each of these remembers the type it last resolved, and the spawn methods compare old and new
	/// to decide whether to rebuild.
	/// </summary>
	private AssistantPackShopContent.ContentType requireContentType;
	private AssistantPackShopContent.ContentType requireValuePack;
	private AssistantPackShopContent spawnedContent;
	private AssistantPackShopContent spawnedValuePack;
	private OpenState openState;

	private ShopMenuSection shopMenuCasesSection;
	private ShopMenuSection shopMenuGoldSection;
	private OpenCasesSection openCasesSection;
	private RectTransform valuePackContentHolder;
	private CanvasGroup valuePackContentCanvas;
	private RectTransform promoContentHolder;
	private CanvasGroup contentCanvas;
	private QuestReward attemptedSpendAmount;
    /// <summary>
    /// The pack source for the gold cards, and the list FindCurrencyPackIndex searches.
    /// </summary>
    private ShopUtils.ShopPacks currencyPacks;

    protected override void Awake()
	{
		base.Awake();

		FullscreenCloseButtonClicked.AddListener(RaiseMenuClosed);

		// Every section is parented to the scroll group in creation order, and that sibling order
		// is the vertical order: trader, value pack, promo, open cases, boxes, gold.
		TraderContent = Instantiate(prefabTraderContent, scrollGroup.transform, false);
		TraderContent.gameObject.SetActive(true);

		valuePackContentHolder = Instantiate(prefabContentHolder, scrollGroup.transform, false);
		valuePackContentCanvas = valuePackContentHolder.GetComponent<CanvasGroup>();
		// Both holders come from the same prefab, and each keeps its own CanvasGroup so
		// CoHideContent can fade one without the other.
		promoContentHolder = Instantiate(prefabContentHolder, scrollGroup.transform, false);
		contentCanvas = promoContentHolder.GetComponent<CanvasGroup>();

		openCasesSection = Instantiate(prefabOpenCasesSection, scrollGroup.transform, false);
		openCasesSection.ButtonOpenClicked = TryOpenBox;

		shopMenuCasesSection = Instantiate(prefabShopMenuSection, scrollGroup.transform, false);
		shopMenuCasesSection.Init(ShopMenuSection.SectionType.Boxes);
        SpawnShopPackPanels(Shop.Instance.LegendaryBoxesForIAP, shopMenuCasesSection.GroupPanels, imagesBoxes);

        shopMenuGoldSection = Instantiate(prefabShopMenuSection, scrollGroup.transform, false);
        shopMenuGoldSection.Init(ShopMenuSection.SectionType.Gold);

        // With premium currency invisible, the gold section lists ShopUtils.CoinPacksInfo instead
        // of the shop's currency packs.
        if (MoneyManager.Instance.IsCurrencyInvisible(InGameCurrencies.Prem))
        {
            currencyPacks = ShopUtils.CoinPacksInfo;
        }
        else
        {
            currencyPacks = Shop.Instance.CoinPacksForCurrency;
        }

        currencyPanels =
            SpawnShopPackPanels(currencyPacks, shopMenuGoldSection.GroupPanels, goldImages);
    }

    /// <summary>
    /// attemptedSpendAmount is only used when openState is Coins, to highlight a pack after
    /// scrolling.
    /// </summary>
    public void Init(OpenState openState, bool showSellMenu, QuestReward attemptedSpendAmount = null)
    {
	    this.openState = openState;
	    this.attemptedSpendAmount = attemptedSpendAmount;
	    TraderContent.Init(this, craftRewardFade, showSellMenu);
    }

	/// <summary>
	/// Clears the holder, then builds one card per pack from the last index to the first. Each card
	/// gets a ShopCardRefresher bound to its pack index and the sprite at that index. Cards are
	/// appended as children, so the holder shows the highest index first. The list is reversed at
	/// the end so list index i is pack i: with 3 packs it is built as 2,1,0 and returned as 0,1,2.
	/// </summary>
	private List<QuestRewardCard> SpawnShopPackPanels(ShopUtils.ShopPacks packs, LayoutGroup holder, List<Sprite> sprites)
	{
		for (int i = 0; i < holder.transform.childCount; i++)
		{
			// Unity defers Destroy to the end of the frame, so childCount stays fixed while this
			// loop runs.
			Destroy(holder.transform.GetChild(i).gameObject);
		}

		var panels = new List<QuestRewardCard>();

		for (int i = packs.ElementCount - 1; i >= 0; i--)
		{
			var panel = Instantiate(panelPrefab);
			panel.transform.SetParent(holder.transform, false);
			var refresher = panel.gameObject.AddComponent<ShopCardRefresher>();
			refresher.Init(panel, GetPackImage(sprites, i), packs, i);
			panel.Init(refresher);

			panels.Add(panel);
		}

		panels.Reverse();

		return panels;
    }

    public override void OnBackKeyPressed()
	{
		// Disable back button
	}

	private void UpdateRequireValuePack()
	{
		// Only the RandomValuePack category asks for a value pack; every other active value pack
		// resolves to none.
		var categoryVPack = Shop.GetShopBundleCategory(Shop.Instance.ActiveValuePack);
		if (categoryVPack == Shop.ShopBundleCategory.RandomValuePack)
		{
			requireValuePack = AssistantPackShopContent.ContentType.valuePack;
		}
		else
		{
			requireValuePack = AssistantPackShopContent.ContentType.none;
		}
	}

	private void UpdateRequireContentType()
	{
		// The random coin and premium categories are checked before the specific bundle types, and
		// an unknown bundle type throws.
		var category = Shop.GetShopBundleCategory(Shop.Instance.ActiveShopBundle);
		if (category == Shop.ShopBundleCategory.RandomCoinsBundle)
		{
			requireContentType = AssistantPackShopContent.ContentType.coinsShopBundle;
		}
        else if (category == Shop.ShopBundleCategory.RandomPremBundle)
        {
            requireContentType = AssistantPackShopContent.ContentType.premShopBundle;
        }
        else
		{
			switch (Shop.Instance.ActiveShopBundle)
			{
				case Shop.ShopBundleType.None:
					requireContentType = AssistantPackShopContent.ContentType.none;
					break;

				case Shop.ShopBundleType.Starter:
					requireContentType = AssistantPackShopContent.ContentType.starterPack;
					break;

				case Shop.ShopBundleType.Swat:
					requireContentType = AssistantPackShopContent.ContentType.swatShopBundle;
					break;

				case Shop.ShopBundleType.Circus:
					requireContentType = AssistantPackShopContent.ContentType.circusShopBundle;
					break;

				case Shop.ShopBundleType.Specops:
					requireContentType = AssistantPackShopContent.ContentType.specopsShopBundle;
					break;

				case Shop.ShopBundleType.Heist:
					requireContentType = AssistantPackShopContent.ContentType.heistShopBundle;
					break;

				default:
					throw new System.Exception("AssistantPackShopMenu. Unexpected active shop bundle: " + Shop.Instance.ActiveShopBundle);
			}
		}
	}

	/// <summary>
	/// Keeps the existing offer when the required type is unchanged, destroys it when the type
	/// changes, and spawns nothing for none or for a type missing from contentList. The offer is
	/// marked watched and logged to analytics only the first time it is shown.
	/// </summary>
	private void SpawnValuePack()
	{
		var oldContentType = requireValuePack;
		UpdateRequireValuePack();

		// Unity's overloaded checks treat a destroyed instance as absent, so it falls through to a
		// fresh spawn.
		if (spawnedValuePack && spawnedValuePack != null)
		{
			// After a purchase CoHideContent resets the type to none but leaves the instance. On
			// the next enable the old none differs from the new type, so the old instance is
			// destroyed and replaced.
			if (oldContentType != requireValuePack)
			{
				Destroy(spawnedValuePack.gameObject);
				spawnedValuePack = null;
			}
			else
			{
				return;
			}
		}

		if (requireValuePack == AssistantPackShopContent.ContentType.none)
			return;

		var needContent = contentList.FirstOrDefault(c => c.ContentType == requireValuePack);

		if (needContent == null)
		{
			Debug.LogWarning("Deleted defined content but, content list not contains this key. Current content: " + requireValuePack);
			return;
		}

		if (!DiscountsManager.Instance.CurrentValuePack.IsWatched)
		{
			Analytics.Instance.LogWatchOffer(Shop.Instance.ActiveValuePack);
			DiscountsManager.Instance.CurrentValuePack.IsWatched = true;
		}

		spawnedValuePack = Instantiate(needContent.Content);
		spawnedValuePack.transform.SetParent(valuePackContentHolder.transform, false);
		// The holder is hidden after a bought value pack, so it is shown again for a new one.
		valuePackContentHolder.gameObject.SetActive(true);
	}

	/// <summary>
	/// Same rules as SpawnValuePack, but it leaves holder activation to OnEnable.
	/// </summary>
	private void SpawnPromoContent()
	{
		var oldContentType = requireContentType;
		UpdateRequireContentType();

		if (spawnedContent && spawnedContent != null)
		{
			if (oldContentType != requireContentType)
			{
				Destroy(spawnedContent.gameObject);
				spawnedContent = null;
			}
			else
			{
				return;
			}
		}

		if (requireContentType == AssistantPackShopContent.ContentType.none)
			return;

		var needContent = contentList.FirstOrDefault(c => c.ContentType == requireContentType);

		if (needContent == null)
		{
			Debug.LogWarning("Detected defined content but, content list not contains this key. Current content: " + requireContentType);
			return;
		}

		if (!DiscountsManager.Instance.CurrentDiscount.IsWatched)
		{
			Analytics.Instance.LogWatchOffer(Shop.Instance.ActiveShopBundle);
			DiscountsManager.Instance.CurrentDiscount.IsWatched = true;
		}

		spawnedContent = Instantiate(needContent.Content);
		spawnedContent.transform.SetParent(promoContentHolder.transform, false);
	}

	private Sprite GetPackImage(List<Sprite> sprites, int index)
	{
		// A sprite list shorter than the pack list gives null sprites for the extra packs, with a
		// warning.
		if (sprites.Count > index)
		{
			return sprites[index];
		}

		Debug.LogWarning("Not found image for pack with index " + index, this);
		return null;
	}

	public override void Show()
	{
		base.Show();
		// Each showing starts with no pending sync, so only boxes opened from this showing trigger
		// one on Hide.
		needSyncOnHide = false;

		TraderContent.OnShow();
		Shop.Instance.ShopContentViewed();

		switch (openState)
		{
			case OpenState.Seller:
				// Seller also scrolls again one frame later unless the coroutine already waited
				// for layout.
				StartCoroutine(CoSetScrollToTransform(TraderContent.transform, null, true));
				break;

			case OpenState.ValuePack:
				StartCoroutine(CoSetScrollToTransform(valuePackContentHolder, null, false));
				break;

			case OpenState.PromoContent:
				StartCoroutine(CoSetScrollToTransform(promoContentHolder, null, false));
				break;

			case OpenState.Items:
				StartCoroutine(CoSetScrollToTransform(shopMenuCasesSection.transform));
				break;

			case OpenState.Coins:
				Action cb = null; 
				if (attemptedSpendAmount != null) {
					// The highlight waits 0.3 s after the instant scroll before the chosen pack
					// card jumps.
					cb = () => {
						this.CallAfter(0.3f, () => HighlightCurrencyPack(attemptedSpendAmount));
					};
				}
			    StartCoroutine(CoSetScrollToTransform(shopMenuGoldSection.transform, cb));
				break;

			case OpenState.Bottom:
				SetScrollToBottom();
				break;

			case OpenState.ShopButton:
				// After the first shop-button visit, it lands on the trader when it is active and
				// no assistant packs are unopened, and on the open-cases section otherwise.
				if (Shop.Instance.IsViewedByShopButton)
				{
					if (!Shop.Instance.HasUnopenedAssistantPacks && TraderContent.IsTraderActiveForAction)
					{
						StartCoroutine(CoSetScrollToTransform(TraderContent.transform));
					}
					else
					{
						StartCoroutine(CoSetScrollToTransform(openCasesSection.transform));
					}
				}
				else
				{
					// First visit: jump to the bottom, then after 0.5 s animate over 2 s to
					// position 0, which clamps to the top.
					SetScrollToBottom();
					Shop.Instance.MarkAsViewedByShopButton();
					ScrollToPosition(0, 2f, null, 0.5f);
				}

				break;

			default:
				throw new System.Exception("Unexpected scroll state at shop: " + openState);
		}
	}

	public override void Hide()
	{
		base.Hide();
		TraderContent.OnHide();

		if (needSyncOnHide)
		{
			// Runs only when TryOpenBox presented the open menu during this showing.
			SyncManager.Instance.Synchronize(false);
		}
	}


	public override void ShowCompleted()
	{
		base.ShowCompleted();

		TraderContent.OnShowCompleted();
	}

	private void OnEnable()
	{
		// Spawning comes first because showPromoSection reads the requireContentType it resolves.
		SpawnPromoContent();
		SpawnValuePack();

		var showPromoSection = requireContentType != AssistantPackShopContent.ContentType.none;
		promoContentHolder.gameObject.SetActive(showPromoSection);

		caption.text = LocalizationManager.Instance.Get("gui.menu.shop.title");

		Game.Instance.ApplicationResumed += OnApplicationResumed;
		Shop.Instance.ShopBundleBought += OnShopBundleBought;
        // Update the current prices, in case there were some changes
	    StoreService.Instance.RequestPrices();
	}

	private void OnDisable()
	{
		// The promo holder is always hidden here and decided again on the next enable.
		promoContentHolder.gameObject.SetActive(false);
		Game.Instance.ApplicationResumed -= OnApplicationResumed;
		Shop.Instance.ShopBundleBought -= OnShopBundleBought;
	}

	private void OnApplicationResumed()
    {
	    StoreService.Instance.RequestPrices();
	}

	/// <summary>
	/// With unopened packs of this type, it presents the open menu and flags a sync for Hide.
	/// Without them, a legendary box scrolls to the boxes section for purchase, and any other type
	/// shows a warning.
	/// </summary>
	private void TryOpenBox(Shop.Box boxType)
	{
		if (Shop.Instance.GetUnopenedAssistantPacksCount(boxType) != 0)
		{
			MenuManager.Instance.Present<AssistantPackOpenMenu>(menu =>
			{
				menu.Init(boxType);
			});

			needSyncOnHide = true;
		}
		else
		{
			if (boxType == Shop.Box.LegBox)
			{
				ScrollToTransform(shopMenuCasesSection.transform, 0.4f);
			}
			else
			{
				WarningMessageManager.Instance.ShowMessage(LocalizationManager.Instance.Get("gui.menu.shop.warning.noBoxes"));
			}
		}
	}

	private void OnShopBundleBought(Shop.ShopBundleType bundle, List<CreatureTemplate.CreatureType> unlockedUnits)
	{
        // Random value packs collapse the value-pack holder, and every other bundle collapses the
        // promo holder. A type of none means nothing is shown there, so nothing is collapsed.
        if (Shop.GetShopBundleCategory(bundle) == Shop.ShopBundleCategory.RandomValuePack)
        {
            if (requireValuePack == AssistantPackShopContent.ContentType.none) return;

            StartCoroutine(CoHideContent(spawnedValuePack.transform as RectTransform, spawnedValuePack, valuePackContentHolder, valuePackContentCanvas));
        }
        else
        {
            if (requireContentType == AssistantPackShopContent.ContentType.none) return;

            StartCoroutine(CoHideContent(spawnedContent.transform as RectTransform, spawnedContent, promoContentHolder, contentCanvas));
        }
    }

	/// <summary>
	/// Locks the menu and freezes the holder at the content's size, with its layout group off and
	/// its manual mask on, so the height can be animated. After the delay it tweens the preferred
	/// height to 0 and moves the scroll group up by the content height, never below 0. From y 500
	/// with height 300 the target is 200, and from y 100 it is 0.
	/// </summary>
	private IEnumerator CoHideContent(RectTransform content, AssistantPackShopContent spawnedContent, RectTransform contentHolder, CanvasGroup canvasGroup)
	{
		Lock();

		var contentTransform = content;
		var contentWidth = contentTransform.rect.width;
		var contentHeight = contentTransform.rect.height;
		var scrollTransform = scrollGroup.transform as RectTransform;

		var manualMask = contentHolder.GetComponent<RectMask2DManual>();
		manualMask.enabled = true;

		var contentGroup = contentHolder.GetComponent<VerticalLayoutGroup>();
		contentGroup.enabled = false;
		var contentLayoutElement = contentHolder.GetComponent<LayoutElement>();
		contentLayoutElement.preferredWidth = contentWidth;
		contentLayoutElement.preferredHeight = contentHeight;

		yield return new WaitForSeconds(contentHideBeforeStart);

		spawnedContent.PrepareToHide();

		float scrollTransformTargetAnchorPosY = Math.Max(0, scrollTransform.anchoredPosition.y - contentHeight);

		var duration = contentHideTimeHide;
		var s = DOTween.Sequence()
			.SetEase(contentHideEase)
			.Insert(0, contentLayoutElement.DOPreferredSize(new Vector2(contentLayoutElement.preferredWidth, 0), duration))
			.Insert(0, scrollTransform.DOAnchorPosY(scrollTransformTargetAnchorPosY, duration))
			.OnComplete(() =>
			{
				// Alpha drops to 0 at the end so nothing flashes before the holder is deactivated.
				canvasGroup.alpha = 0;
			});

		yield return s.WaitForCompletion();

		manualMask.enabled = false;
		contentGroup.enabled = true;
		// -1 clears the LayoutElement overrides, so the layout group sizes the holder again.
		contentLayoutElement.preferredWidth = -1;
		contentLayoutElement.preferredHeight = -1;
		// Only the flag of the hidden holder is reset, so the other offer can still be hidden.
		if (contentHolder == valuePackContentHolder)
			requireValuePack = AssistantPackShopContent.ContentType.none;
		else
			requireContentType = AssistantPackShopContent.ContentType.none;
		contentHolder.gameObject.SetActive(false);
		// Alpha is restored so a later respawn in this holder is visible.
		canvasGroup.alpha = 1;

		Unlock();
	}

	private void SetScrollToTop()
	{
		scrollRect.verticalNormalizedPosition = 1;
	}

	/// <summary>
	/// In a ScrollRect, 1 is the top and 0 is the bottom.
	/// </summary>
	private void SetScrollToBottom()
	{
		scrollRect.verticalNormalizedPosition = 0;
	}

	/// <summary>
	/// A promo holder with no height yet means layout has not been built, so it waits one frame
	/// before measuring. The scroll is instant, since duration 0 sets the position directly. Unlike
	/// the animated path, this coroutine runs the callback itself.
	/// </summary>
	private IEnumerator CoSetScrollToTransform(Transform t, System.Action callback = null, bool retryAfterFrame = false)
	{
		bool waited = false;

		if (promoContentHolder.sizeDelta.y <= 0)
		{
			waited = true;
			yield return null;
		}

		ScrollToTransform(t, 0);

		if (retryAfterFrame && !waited)
		{
			yield return null;
			ScrollToTransform(t, 0);
		}

		if (callback != null)
		{
			callback();
		}
	}

	private void OnCasesScrollButtonClick()
	{
		ScrollToTransform(shopMenuCasesSection.transform);
	}

	private void OnGoldScrollButtonClick()
	{
		ScrollToGold();
	}

	public void ScrollToGold(QuestReward attemptedSpendAmount = null)
	{
		Action cb = null; 
		if (attemptedSpendAmount != null) {
			cb = () => {
				HighlightCurrencyPack(attemptedSpendAmount);
			};
		}
		ScrollToTransform(shopMenuGoldSection.transform, 0.4f, cb);
	}

	private void ScrollToTransform(Transform targetTransform, float duration = 0.4f, Action callbackAfterAnimation = null)
	{
		// Both casts require the target and the scroll group to be RectTransforms.
		RectTransform childRect = (RectTransform)targetTransform;
		RectTransform viewport = (RectTransform)scrollGroup.transform;

		Vector3[] worldCorners = new Vector3[4];
		childRect.GetWorldCorners(worldCorners);
		// GetWorldCorners returns bottom-left then top-left first, so this is the midpoint of the
		// target's left edge, its vertical center.
		Vector3 childCenterPoint = (worldCorners[0] + worldCorners[1]) / 2;

		Vector3 localPosition = viewport.transform.InverseTransformPoint(childCenterPoint);

		// Items below the group's pivot have negative local y, so negating gives a positive
		// distance down the content.
		ScrollToPosition(-localPosition.y, duration, callbackAfterAnimation);
	}

	/// <summary>
	/// Centers targetY in the visible area: it subtracts half the view height, then clamps to 0
	/// through content height minus view height. With a view of 1000 and content of 3000, a target
	/// of 1800 gives 1300, and 300 gives -200, clamped to 0. If the content is shorter than the
	/// view, the maximum is negative and the result ends at 0.
	/// </summary>
	private void ScrollToPosition(float targetY, float duration, Action callbackAfterAnimation = null, float delay = 0f)
	{
		var renderTextureRectTransform = (RectTransform)scrollRect.transform;
		float renderTextureHeight = renderTextureRectTransform.rect.height;
		float childY = targetY - renderTextureHeight / 2;
		float minScrollY = 0;
		float maxScrollY = scrollRect.content.rect.height - renderTextureHeight;

		if (childY > maxScrollY)
		{
			childY = maxScrollY;
		}

		if (childY < minScrollY)
		{
			childY = minScrollY;
		}

		// The instant branch takes no lock and does not call callbackAfterAnimation.
		if (duration == 0f)
		{
			scrollRect.content.SetAnchoredPosY(childY);
			return;
		}

		// Input stays locked and the frame rate raised until the tween ends. DOTween kills a
		// finished sequence by default, so OnKill pops the frame rate after completion or on an
		// early kill.
		Lock();
		FpsManager.Instance.PushHighFps("shopMenu_ScrollToPosition");

		var seq = DOTween.Sequence();
		if(delay > 0f)
		{
			seq.AppendInterval(delay);
		}

		seq.Append(scrollRect.content.DOAnchorPosY(childY, duration).SetEase(Ease.OutCubic));

		seq.OnComplete(() =>
		{
			Unlock();
			if (callbackAfterAnimation != null)
			{
				callbackAfterAnimation();
			}
		});
		seq.OnKill(() => FpsManager.Instance.PopFps("shopMenu_ScrollToPosition"));
	}

	public Image GetBoxImage(Shop.Box boxType)
	{
		return openCasesSection.GetBoxImage(boxType);
	}

	private void HighlightCurrencyPack(QuestReward attemptedSpendAmount)
	{
		// need is the shortfall: a cost of 500 with 120 held gives 380.
		var currentCurrencyAmount = MoneyManager.Instance.CurrencyAmount(attemptedSpendAmount.CurrencyType);
		var attemptedCurrencyAmount = attemptedSpendAmount.CurrencyAmount;
		var needAmount = attemptedCurrencyAmount - currentCurrencyAmount;

		var index = FindCurrencyPackIndex(attemptedSpendAmount.CurrencyType, needAmount);
		var found = index >= 0;
		if (!found)
		{
			return;
		}

		var quest = currencyPanels[index];
		quest.DoJumpAnimation(true);
	}

	/// <summary>
	/// Returns -1 for an empty list. Otherwise it returns the first pack worth at least needAmount,
	/// and falls back to the last pack, which the loop never tests. With packs of 100, 500 and
	/// 1200, a need of 380 gives 1 and a need of 5000 gives 2.
	/// </summary>
	private int FindCurrencyPackIndex(InGameCurrencies currencyType, int needAmount)
	{
		if (currencyPacks.ElementCount <= 0)
			return -1;

		int index = 0;
		int len = currencyPacks.ElementCount - 1;
		
		for (; index < len; ++index)
		{
			var pack = currencyPacks.GetRewardByIndex(index);
			if (pack.CurrencyAmount >= needAmount)
			{
				break;
			}
		}

		return index;
	}

	public void ShowSellMenu()
	{
		TraderContent.OpenSellMenu();
	}

	/// <summary>
	/// A restored shop opens at the trader with the sell menu off and no spend amount to highlight.
	/// </summary>
	public override void SaveState(out System.Action<CommonMenu> initializer, out System.Action<CommonMenu> actionAfterPresent, out bool stopSavingState)
	{
		initializer = (m) =>
		{
			((AssistantPackShopMenu)m).Init(OpenState.Seller, false);
		};

		actionAfterPresent = null;

		stopSavingState = true;
	}

	/// <summary>
	/// Chooses the section Show scrolls to; a value outside this list makes Show throw.
	/// </summary>
	public enum OpenState
	{
		Seller,
		PromoContent,
		Items,
		Coins,
		Bottom,
		ShopButton,
		ValuePack
	}
}
