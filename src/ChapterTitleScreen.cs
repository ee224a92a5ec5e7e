/*
 * Runs the chapter intro. CustomInit resets the title card, starts its tweens and sends a PUT to
 * start the chapter. A response that passes its checks is kept in postponeResponse, and ReadAssets
 * then fetches the asset list and queues every NPC and place image by token in AssetCache. While
 * images load, OnProgress updates a counter. OnImagesLoaded schedules the closing covers and the
 * switch to gameplay, and Escape returns to the chapter list at any point.
 */
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Chapter intro screen: starts the chapter on the server, preloads its NPC and place images, then
/// hands the start response to GamePlayScreen and switches to gameplay.
/// </summary>
public class ChapterTitleScreen : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the most recently woken instance is the one reached through this field.
    /// </summary>
    public static ChapterTitleScreen instance;

    public Image imgBackground;

    /// <summary>
    /// imgCoverTransparent rises behind the title on each init; the two closing covers stay
    /// disabled until StartClosingAnim moves them in from opposite edges.
    /// </summary>
    public Image imgCoverTransparent,
			imgCoverClosing1,
			imgCoverClosing2;

	public RectTransform textFrame,
						textFrameShadows;

    public Text textTitle,
                textDesc,
                textLoadingProgress,
                textTitleShadow,
                textDescShadow;

    public Image imgProgressBar;

    /// <summary>
    /// Used in the chapter-start URI and passed to the gameplay state in GoToNextScreen.
    /// </summary>
    private int currentChapterId;

    /// <summary>
    /// Time.fixedTime at init; OnImagesLoaded measures from it to keep the title on screen for a
    /// minimum time.
    /// </summary>
    private float startTick;

	/// <summary>
	/// Layout positions from the first CustomInit, read before any tween moves the objects; every
	/// later init restores the text frames from them and the covers move relative to
	/// baseCoverPosition.
	/// </summary>
	private Vector3 baseCoverPosition,
					baseTextFramePosition,
					baseTextFrameShadowsPosition;

	private bool firstInit;

	/// <summary>
	/// The checked chapter-start response, held until the images have loaded.
	/// </summary>
	private ChapterDataResponse.RootObject postponeResponse;

	void Awake()
	{
		instance = this;
		// The screen starts inactive and is shown through EnableDisableObject.
		EnableDisableObject (false);
	}

	public void EnableDisableObject(bool value)
    {
		gameObject.SetActive (value);

    }

    /// <summary>
    /// value is the chapter id, value2 replaces "{{ slug }}" in the localized CHAPTER_SLUG text,
    /// and value3 becomes the description. Each call resets covers, texts and positions, so a
    /// screen left mid-animation by an earlier chapter starts clean.
    /// </summary>
    public void CustomInit(int value, string value2, string value3)
    {
	    // Positions must be captured only once; reading them on a later call would store wherever
	    // the previous intro's tweens left the objects.
	    if (!firstInit)
	    {
		    firstInit = true;
		    baseCoverPosition           = imgCoverTransparent.transform.localPosition;
		    baseTextFramePosition       = textFrame.transform.localPosition;
		    baseTextFrameShadowsPosition = textFrameShadows.transform.localPosition;
	    }

		// Hides the closing covers that an earlier StartClosingAnim left over the screen.
		imgCoverClosing1 	.enabled = false;
		imgCoverClosing2    .enabled = false;

		imgCoverTransparent .color = Assets.Scripts.Api.Config.CHAPTER_TITLE_OVERLAY_COLOR;

		startTick 			= Time.fixedTime;

	    currentChapterId = value;

	    var title = LocalizationManager.SharedInstance.GetValueForKey ("CHAPTER_SLUG");
	    title          = title.Replace ("{{ slug }}", value2);
	    textTitle.text = title;

	    textDesc.text = value3;

        // Shadow texts mirror the main texts after the slug has been substituted.
        textTitleShadow.text = textTitle.text;
        textDescShadow.text = textDesc.text;
        
        imgBackground.sprite = AssetCache.instance.LoadSprite ("game_ui_back");
        textLoadingProgress.text = string.Empty;

    	startTick = Time.fixedTime;

		//init position
		imgCoverTransparent .transform.localPosition = new Vector3(baseCoverPosition.x, -1600, baseCoverPosition.z);
		textFrame .transform.localPosition = baseTextFramePosition;
	    textFrameShadows.transform.localPosition = baseTextFrameShadowsPosition;
        var me = GetComponent<RectTransform> ();
        // Frames drop to a quarter of this screen's height below centre in 1 s, the shadow 5 units
        // lower; with a height of 1920 the frame ends at y = -480 and the shadow at -485. The
        // cover rises from -1600 to its base y over 2 s.
        textFrame            .DOLocalMoveY(-me.rect.height/4, 1f);
	    textFrameShadows     .DOLocalMoveY(-me.rect.height/4 - 5f, 1f);
        imgCoverTransparent .transform.DOLocalMoveY (baseCoverPosition.y, 2f);
        // The request starts at once, so server and image loading overlap the intro animation and
        // the minimum display time.
        ReadChapterStart ();
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            BackEvent();
        }

    }

    private void BackEvent()
    {
        GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
    }

    void ReadChapterStart()
    {
        LoadingPanel.instance.EnableDisableObject (true); //stop it ONLY if error

        var request = new Proyecto26.RequestHelper() {
            Uri = Assets.Scripts.Api.RestApi.getAPI_ChapterStart(currentChapterId),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new ChapterDataResponse.InputParamsAnswer{ api = "unity" }
        };
        // ParseResponse handles logout, the out-of-points case and errors, hiding the loading
        // panel for each. Only a response it accepts is stored before ReadAssets runs, and a
        // failed request shows the exception and hides the panel.
        Proyecto26.RestClient.Put<ChapterDataResponse.RootObject>(request)
            .Then(response =>
            {
                if (ParseResponse(response))
                {
                    if (GameManager.instance.Response_IsLoggedOut(response)) return;
                    if (GameManager.instance.Response_HasErrors(response))
                    {
	                    GameManager.instance.Response_ShowErrors("getAPI_ChapterStart", response, true);
	                     
	                    
	                    return;
                    }
					postponeResponse = response;
					ReadAssets();
                }
            })
            .Catch(err =>
            {
                InfoPanel.instance.ShowExceptionMessage (err); 
             
                LoadingPanel.instance.EnableDisableObject (false);
            });
    }

	/// <summary>
	/// Checks run in the order logout, out of points, errors, and the first match returns false. A
	/// response flagged as out of points therefore gets the bank popup instead of the generic error
	/// display.
	/// </summary>
	bool ParseResponse(ChapterDataResponse.RootObject response)
	{

		if (GameManager.instance.Response_IsLoggedOut (response))
		{
			LoadingPanel.instance.EnableDisableObject (false);
			return false;
		}

	    //check for "bank.consumable"
	    if (Response_OutOfPAPoints(response))
	    {
		    // Either button returns to the chapters; only OK also opens the bank.
		    PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey ("ALERT_ERRORS_TITLE"), "Out of PA. Wanna see bank?", delegate(int btnResult) {
			    GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);

			    if (btnResult == PopupScreen.DIALOG_OK)
			    {
				    MenuScreen.instance.BankClickEvent();
			    }
		    }, false, true);
		  
		    LoadingPanel.instance.EnableDisableObject (false);
		    return false;
	    }

		if (GameManager.instance.Response_HasErrors (response))
		{
			GameManager.instance.Response_ShowErrors("ChapterTitleScreen.ParseResponse", response, true);
			LoadingPanel.instance.EnableDisableObject (false);
			return false;

		}

	    return true;
	}

	/// <summary>
	/// True only when payload.events.bank equals "consumable"; a null events or bank gives false.
	/// </summary>
	private bool Response_OutOfPAPoints(ChapterDataResponse.RootObject response)
	{
		if (response.payload.events != null && 
		    response.payload.events.bank != null &&
		    response.payload.events.bank.Equals("consumable"))
		{
			return true;
		}

		return false;
	}

	void ReadAssets()
	{
		LoadingPanel.instance.EnableDisableObject (true); //stop it ONLY if error
		
		var request = new Proyecto26.RequestHelper() {
			Uri = Assets.Scripts.Api.RestApi.getAPI_GetChapterAssets(),
			Method = "GET",
			Headers = GameManager.instance.getGameData().buildAuthDict()
		};
		
		Proyecto26.RestClient.Get<GetChapterAssetsResponse.RootObject>(request)
			.Then(response =>
			{
				if (GameManager.instance.Response_IsLoggedOut(response))
				{
					LoadingPanel.instance.EnableDisableObject (false);
					return;
				}
				
				if (GameManager.instance.Response_HasErrors (response))
				{
					GameManager.instance.Response_ShowErrors("getAPI_GetChapterAssets", response, true);
					LoadingPanel.instance.EnableDisableObject (false);
					return;
				}

				
				// Keyed by token, so an image used by several NPCs or places is queued once. NPCs
				// are read before places, and the first URL seen for a token is kept.
				var assets = new System.Collections.Generic.Dictionary<string, Asset>();

				//NPC
				foreach (var npc in response.payload.npcs)
				{
					foreach(var item in npc.items)
					{
						if (!assets.ContainsKey(item.token))
							assets.Add (item.token, new Asset { srcUrl = item.url, isExpirable = false });
					}
				}
				//setting
				foreach (var place in response.payload.places)
				{
					foreach(var item in place.items)
					{
						if (!assets.ContainsKey(item.token))
							assets.Add (item.token, new Asset { srcUrl = item.url, isExpirable = false });
					}
				}




				// OnImagesLoaded and OnProgress are passed as callbacks. The loading panel shown
				// above is hidden in OnImagesLoaded or on an error.
				AssetCache.instance.EnqueueResAndWait (assets, OnImagesLoaded, OnProgress);

			})
			.Catch(err =>
			{
				LoadingPanel.instance.EnableDisableObject (false);
				InfoPanel.instance.ShowExceptionMessage (err);
			});
	}

	/// <summary>
	/// With index 3 and allCnt 10, the label reads the localized loading text followed by "
	/// (3/10)". With allCnt 0 the label keeps its text, which CustomInit cleared.
	/// </summary>
	void OnProgress(string assetName, int index, int allCnt)
	{
		//stats, update UI

		if (allCnt > 0)
			textLoadingProgress.text = LocalizationManager.SharedInstance.GetValueForKey("LOADING_IN_PROGRESS") +
			                           " (" + index + "/" + allCnt + ")";
	}

	void OnImagesLoaded()
	{
		LoadingPanel.instance.EnableDisableObject (false);
		
		
		// The start response reaches GamePlayScreen here, before the delayed GoToNextScreen
		// switches state.
		GamePlayScreen.instance.postponeResponse = postponeResponse;

		LoadingPanel.instance.EnableDisableObject (false);

        // The title is shown for at least 3 seconds: with 1.2 s elapsed, closing starts in 1.8 s
        // and the switch comes in 2.3 s; past 3 s, closing starts at once and the switch follows
        // 0.5 s later.
        float elapsed = Time.fixedTime - startTick;

        if (elapsed < 3f)
        {
            // Invoke finds these methods by name, so renaming StartClosingAnim or GoToNextScreen
            // breaks the calls without a compile error.
            Invoke("GoToNextScreen", 3.5f - elapsed);
            Invoke("StartClosingAnim", 3.0f - elapsed);
        }
        else
        {
            Invoke("GoToNextScreen", 0.5f);
            StartClosingAnim();
        }
	}

    /// <summary>
    /// The covers start 1600 units below and above and meet at the base cover y in 0.5 s, ending 2
    /// units past it from each side so that their edges overlap. This takes the same 0.5 s as the
    /// gap before GoToNextScreen.
    /// </summary>
    void StartClosingAnim()
    {
        
        imgCoverClosing1.enabled = true;
        imgCoverClosing2.enabled = true;

        imgCoverClosing1 .transform.localPosition = new Vector3(baseCoverPosition.x, -1600, baseCoverPosition.z);
        imgCoverClosing2 .transform.localPosition = new Vector3(baseCoverPosition.x, 1600, baseCoverPosition.z);

        imgCoverClosing1.transform.DOLocalMoveY(baseCoverPosition.y + 2f, 0.5f);
        imgCoverClosing2.transform.DOLocalMoveY(baseCoverPosition.y - 2f, 0.5f);
    }

	/// <summary>
	/// Keeps a pending Invoke from switching to gameplay after the screen has been deactivated.
	/// </summary>
	void GoToNextScreen()
	{
		if (gameObject.activeSelf) {
			GameManager.instance.SwitchTo(GameManager.GAMESTATE_INGAMEPLAY, currentChapterId);
		}
	}
}
